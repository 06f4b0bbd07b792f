/*
 * Checks the path between Properties.Settings, config.json and the extra-folders file, and two
 * pieces of the mail and backup code that a run relies on. TestBase deletes config.json, the
 * extra-folders file and the state file before each test and puts them back afterwards, so every
 * test here starts from no saved configuration. The settings test writes a file first and then
 * syncs over it, so fields that only the file holds must survive the merge. The mail test starts a
 * Python SMTP listener and reads what reached it from the listener's standard output. The size and
 * archive tests work on files in a fresh temp folder and delete that folder at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLDANO;
using Xunit;

namespace SOLDANO.Tests
{
    public class ConfigAndMailTests : TestBase
    {
        [Fact]
        public void Load_WithoutFile_GivesDefaults()
        {
            // No config.json exists here, because the TestBase constructor removed it, so Load
            // must build its defaults without reading a file.
            AppConfig config = ConfigManager.Load();

            Assert.Equal(13, config.Schedule.Hour);
            Assert.Equal("s3.storage.example", config.Cloud.Endpoint);
            Assert.Empty(config.Database.SelectedDatabases);
        }

        [Fact]
        public void SyncFromSettings_CarriesEveryGroup_AndKeepsFieldsSettingsLacks()
        {
            // Endpoint and SmtpServer are set only in the file and never on Settings; the last two
            // asserts check that SyncFromSettings merges into this file instead of replacing it.
            var existing = new AppConfig();
            existing.Cloud.Endpoint = "minio.acme.test:9000";
            existing.Notification.SmtpServer = "mail.acme.test";
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigManager.ConfigFilePath));
            File.WriteAllText(ConfigManager.ConfigFilePath, JsonConvert.SerializeObject(existing));
            // The extra folders live in their own file, and the assert on Storage.ExtraFolders
            // shows that Load or the sync pulls them into the storage group.
            File.WriteAllText(ConfigManager.ExtraFoldersFilePath, JsonConvert.SerializeObject(new List<string> { "/data/docs" }));

            // Settings.Default is one shared instance for the whole process, and TestBase restores
            // only files, so these values stay set for later tests unless a test resets them
            // (Form1Tests does).
            var s = Properties.Settings.Default;
            s.SqlInstance = @"SRV\SQL";
            s.Username = "sa";
            s.Password = "pw";
            // Entries are separated by a comma and a space, and the assert expects two trimmed
            // names, so "A, B" must become ["A", "B"].
            s.SelectedDatabases = "ACME_2024, ACME_GENEL";
            s.BackupHour = 2;
            s.BackupMinute = 30;
            s.SelectedDays = "Pazartesi,Çarşamba";
            s.BackupDirectory = "/yedek/";
            s.ZipPassword = "zip";
            s.MinioAccessKey = "ak";
            s.MinioSecretKey = "sk";
            s.MinioBucketName = "acme";
            s.OnlyLocalBackup = true;
            s.EmailNotificationEnabled = true;
            s.RecipientEmail = "it@acme.test";

            // The result is read back through Load, so the assertions test what actually reached
            // config.json.
            ConfigManager.SyncFromSettings();
            AppConfig c = ConfigManager.Load();

            Assert.Equal(@"SRV\SQL", c.Database.SqlInstance);
            Assert.Equal("pw", c.Database.Password);
            Assert.Equal(new[] { "ACME_2024", "ACME_GENEL" }, c.Database.SelectedDatabases);
            Assert.Equal(new[] { "Pazartesi", "Çarşamba" }, c.Schedule.DaysOfWeek);
            Assert.Equal(2, c.Schedule.Hour);
            Assert.Equal(30, c.Schedule.Minute);
            Assert.Equal("/yedek/", c.Storage.BackupDirectory);
            Assert.Equal("zip", c.Storage.ZipPassword);
            Assert.Equal(new[] { "/data/docs" }, c.Storage.ExtraFolders);
            Assert.Equal("sk", c.Cloud.SecretKey);
            Assert.Equal("acme", c.Cloud.BucketName);
            Assert.True(c.Cloud.OnlyLocalBackup);
            Assert.True(c.Notification.EmailEnabled);
            Assert.Equal("it@acme.test", c.Notification.RecipientEmail);
            Assert.Equal("minio.acme.test:9000", c.Cloud.Endpoint);
            Assert.Equal("mail.acme.test", c.Notification.SmtpServer);
        }

        [Fact]
        public async Task MissedBackupMail_ReachesSmtpSink()
        {
            // The mail call below receives only a time, so the recipient, sender, server and port
            // reach it through config.json; port 2526 must match the port passed to the listener
            // script.
            var config = new AppConfig();
            config.Notification.RecipientEmail = "it@acme.test";
            config.Notification.SenderEmail = "yedek@acme.test";
            config.Notification.SmtpServer = "127.0.0.1";
            config.Notification.SmtpPort = 2526;
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigManager.ConfigFilePath));
            File.WriteAllText(ConfigManager.ConfigFilePath, JsonConvert.SerializeObject(config));

            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smtp_sink.py");
            // python3 -u keeps the script's output unbuffered, so each line it prints can be read
            // here at once.
            var psi = new ProcessStartInfo("/usr/bin/python3", $"-u \"{script}\" 2526")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process sink = Process.Start(psi))
            {
                try
                {
                    // Waiting for READY makes sure the listener accepts connections before the
                    // mail is sent.
                    Assert.Equal("READY", sink.StandardOutput.ReadLine());

                    await EmailService.SendMissedBackupEmailAsync(new DateTime(2026, 12, 7, 2, 30, 0));

                    string received = "";
                    // The reading runs on another task so that a listener that never prints END
                    // cannot block the test; the loop also stops at end of stream, and Wait gives
                    // it at most 20 seconds.
                    Task<string> read = Task.Run(() =>
                    {
                        string line;
                        while ((line = sink.StandardOutput.ReadLine()) != null && line != "END") received += line + "\n";
                        return received;
                    });
                    Assert.True(read.Wait(TimeSpan.FromSeconds(20)), "no mail reached the sink");
                    Assert.Contains("RCPT: it@acme.test", received);
                    Assert.Contains("Kaçırılan Planlı Yedekleme (07.12.2026 02:30)", received);
                    // The time must also appear after the BODY: marker; if that marker is missing,
                    // IndexOf gives -1 and Substring throws, which also fails the test.
                    Assert.Contains("07.12.2026 02:30", received.Substring(received.IndexOf("BODY:")));
                }
                finally
                {
                    // The listener's standard input is closed, then the test waits up to 5 seconds
                    // for it to exit and kills it otherwise, so the process never outlives the
                    // test.
                    sink.StandardInput.Close();
                    if (!sink.WaitForExit(5000)) sink.Kill();
                }
            }
        }

        [Fact]
        public void FriendlyFileSize_PicksUnit_AndFallsBackForMissingFile()
        {
            string dir = NewTempFolder();
            string Sized(string name, long length)
            {
                string path = Path.Combine(dir, name);
                // SetLength gives the file its size without writing any data, so large sizes cost
                // no write time.
                using (var fs = new FileStream(path, FileMode.Create)) fs.SetLength(length);
                return path;
            }

            Assert.Equal("500.0 B", EmailService.GetFriendlyFileSize(Sized("b", 500)));
            // 1536 / 1024 = 1.5, so the value is shown as KB with one decimal place; the GB case
            // is 5 × 512 MiB = 2560 MiB = 2.5 GB.
            Assert.Equal("1.5 KB", EmailService.GetFriendlyFileSize(Sized("kb", 1536)));
            Assert.Equal("3.0 MB", EmailService.GetFriendlyFileSize(Sized("mb", 3L * 1024 * 1024)));
            Assert.Equal("2.5 GB", EmailService.GetFriendlyFileSize(Sized("gb", 5L * 512 * 1024 * 1024)));
            // A path that does not exist gets the fallback text instead of an exception.
            Assert.Equal("Boyut bilinmiyor", EmailService.GetFriendlyFileSize(Path.Combine(dir, "yok.zip")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void BackupArchive_TakesBackupFileOver4GB()
        {
            string dir = NewTempFolder();
            string uck = Path.Combine(dir, "Buyuk.uck");
            // 4 300 000 000 bytes is more than 2^32 = 4 294 967 296, so the size does not fit the
            // 32-bit size fields of classic ZIP headers.
            using (var fs = new FileStream(uck, FileMode.Create)) fs.SetLength(4300000000L);
            string zip = Path.Combine(dir, "acme_Buyuk_20240301_14_05.zip");

            // A null password, as for the plain archives in FormTests.
            BackupEngine.AddFileToZipSafe(zip, uck, "Genel/Buyuk.uck", null);

            using (var archive = Ionic.Zip.ZipFile.Read(zip))
                Assert.Equal(4300000000L, archive["Genel/Buyuk.uck"].UncompressedSize);
            Directory.Delete(dir, true);
        }
    }
}
