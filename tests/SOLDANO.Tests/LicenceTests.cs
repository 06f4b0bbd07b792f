/*
 * Tests the hardware-ID and UUID validation rules and License.ValidateKey's handling of malformed
 * keys. It also checks that BackupEngine.RunBackupAsync stops at the licence step when the licence
 * API refuses the licence and when nothing answers at all. The refusal case starts the
 * LicenseApiStub process from the stubs folder on TestBase.ApiUrl, and the second case runs after
 * that process is killed. The outcome is read from the returned result, from the absence of a
 * state file, and from the text newly added to the day's log file. LogFile and NewLog are shared
 * with Form1Tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MyLicenseLib;
using SOLDANO;
using Xunit;

namespace SOLDANO.Tests
{
    public class LicenceTests : TestBase
    {
        [Fact]
        public void HardwareIdRules()
        {
            // Rejected: null, a value that is too short, BIOS placeholder text and a value of only
            // zeros; the padded serial passes, so the spaces around it do not count against it.
            Assert.False(HardwareInfo.IsValidHardwareId(null));
            Assert.False(HardwareInfo.IsValidHardwareId("ab1"));
            Assert.False(HardwareInfo.IsValidHardwareId("To Be Filled By O.E.M."));
            Assert.False(HardwareInfo.IsValidHardwareId("0000-0000"));
            Assert.True(HardwareInfo.IsValidHardwareId(" S3Z9NB0K123456 "));

            // Rejected: all zeros, all f, a sequential pattern and a 7-character value; the same
            // value with an eighth character passes.
            Assert.False(HardwareInfo.IsValidUuid("00000000-0000-0000-0000-000000000000"));
            Assert.False(HardwareInfo.IsValidUuid("ffffffff-ffff-ffff-ffff-ffffffffffff"));
            Assert.False(HardwareInfo.IsValidUuid("03000200-0400-0500-0006-000700080009"));
            Assert.False(HardwareInfo.IsValidUuid("AB12CD3"));
            Assert.True(HardwareInfo.IsValidUuid("4C4C4544-0042-3510-8052-B4C04F4D3332"));
            Assert.True(HardwareInfo.IsValidUuid("AB12CD34"));

            // On this machine WMI and the volume call fail, so the ID falls through to the MAC
            // address or the machine-name fallback.
            Assert.True(HardwareInfo.IsValidHardwareId(HardwareInfo.GetHardwareId()));
        }

        [Fact]
        public void ValidateKey_Refuses()
        {
            // A key with no separator, a payload with one more part that fails to verify, and a
            // key with three parts must all be refused.
            Assert.False(License.ValidateKey("no-separator", "secret"));
            Assert.False(License.ValidateKey("{\"Owner\":\"x\"}|c2lnbmF0dXJl", "secret"));
            Assert.False(License.ValidateKey("a|b|c", "secret"));
        }

        [Fact]
        public async Task Engine_StopsAtLicence_WhenStandInRefuses_AndWhenItIsDown()
        {
            var config = new AppConfig();
            // The run must stop at the licence step; the asserted result is the licence message,
            // not a SQL error.
            config.Database.SqlInstance = "127.0.0.1,1";
            config.Database.SelectedDatabases.Add("DB1");
            string log = LogFile();
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;

            using (Process standIn = StartStandIn())
            {
                try
                {
                    BackupResult refused = await BackupEngine.RunBackupAsync(config);
                    Assert.False(refused.IsSuccess);
                    Assert.Equal("Lisans doğrulanamadığı için yedekleme işlemi durduruldu.", refused.Message);
                    // No state file exists afterwards, so the run stopped before it saved any
                    // state.
                    Assert.False(File.Exists(StatePath));
                    Assert.Contains("Lisans sunucu tarafından reddedildi: Lisans bulunamadı", NewLog(log, start));
                }
                finally
                {
                    // After the kill nothing listens on ApiUrl, which sets up the second case.
                    standIn.Kill();
                    standIn.WaitForExit();
                }
            }

            start = new FileInfo(log).Length;
            BackupResult down = await BackupEngine.RunBackupAsync(config);
            Assert.False(down.IsSuccess);
            Assert.Equal("Lisans doğrulanamadığı için yedekleme işlemi durduruldu.", down.Message);
            Assert.False(File.Exists(StatePath));
            // Either message is accepted, because the failure may surface as a connection error or
            // as no internet connection.
            Assert.Matches("API Bağlantı hatası|İnternet bağlantısı bulunamadı", NewLog(log, start));
        }

        /// <summary>
        /// The path is built from today's date on every call, so a run that crosses midnight reads
        /// another day's file.
        /// </summary>
        internal static string LogFile() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvatro Backup", "Logs", $"Log_{DateTime.Now:yyyyMMdd}.txt");

        internal static string NewLog(string log, long start)
        {
            // FileShare.ReadWrite lets the file be read while the app's logger may still hold it
            // open; FileMode.Open throws if no log exists.
            using (var fs = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(start, SeekOrigin.Begin);
                return new StreamReader(fs).ReadToEnd();
            }
        }

        private static Process StartStandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Path.Combine(root, "stubs", "LicenseApiStub", "bin", "Debug", "net10.0", "LicenseApiStub.dll");
            // Arguments: the server DLL, ApiUrl with a trailing slash, and the temp folder.
            var psi = new ProcessStartInfo("dotnet", $"\"{dll}\" {ApiUrl}/ \"{Path.GetTempPath()}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            Process process = Process.Start(psi);
            // The first line must say "listening" before the process is returned, so no request is
            // sent before the server is up.
            Assert.Contains("listening", process.StandardOutput.ReadLine());
            return process;
        }
    }
}
