/*
 * Runs one backup job at a time. After a license check, it backs up each selected SQL Server
 * database to a file and packs that file, plus any .ini files beside the database's data file,
 * into a ZIP of its own. It then archives the configured extra folders into one more ZIP, writes a
 * text report, and uploads the ZIPs to an S3-compatible bucket through the MinIO client. Progress
 * is saved through BackupStateManager after each finished database, the extra-folder archive and
 * each upload, so a caller can pass a loaded BackupState back in to skip work already done. A
 * lock-guarded static flag rejects overlapping runs, and callers follow progress through the
 * OnProgress and OnLog events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Ionic.Zip;
using Minio;
using Minio.DataModel.Args;
using MyLicenseLib;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace SOLDANO
{
    public static class BackupEngine
    {
        /// <summary>
        /// _syncLock makes the check and the set of _isRunning one step, so two callers cannot both
        /// see false and both start a run.
        /// </summary>
        private static readonly object _syncLock = new object();
        /// <summary>
        /// Declared volatile so that IsRunning can read the latest value without taking the lock.
        /// </summary>
        private static volatile bool _isRunning = false;

        public static bool IsRunning => _isRunning;

        /// <summary>
        /// OnProgress receives only normal progress messages. OnLog receives those same messages
        /// and also the error messages that NotifyError sends.
        /// </summary>
        public static event Action<string>? OnProgress;
        public static event Action<string>? OnLog;

        /// <summary>
        /// Writes to the log first, then raises both events synchronously on the calling thread.
        /// Subscribers therefore run inside the backup flow, between its steps.
        /// </summary>
        private static void Notify(string message)
        {
            Logger.WriteLog(message);
            OnProgress?.Invoke(message);
            OnLog?.Invoke(message);
        }

        /// <summary>
        /// Errors go to the error log and to OnLog only, prefixed with "HATA: ". They are never
        /// raised through OnProgress.
        /// </summary>
        private static void NotifyError(string errorMessage)
        {
            Logger.WriteErrorLog(errorMessage);
            OnLog?.Invoke("HATA: " + errorMessage);
        }

        /// <summary>
        /// When config is null, it is loaded from ConfigManager before the lock is taken. A
        /// non-null existingState resumes that job: its JobId, completed databases, created ZIPs
        /// and uploaded files are all reused. Errors are reported through the returned
        /// BackupResult, because the outer catch turns any unexpected exception into a failed
        /// result.
        /// </summary>
        public static async Task<BackupResult> RunBackupAsync(AppConfig? config = null, BackupState? existingState = null)
        {
            if (config == null) config = ConfigManager.Load();

            lock (_syncLock)
            {
                if (_isRunning)
                {
                    Notify("Zaten devam eden bir yedekleme işlemi var. Yeni istek reddedildi.");
                    // The rejected call returns before the try block, so its finally does not
                    // reset the flag that the running job still holds.
                    return new BackupResult { IsSuccess = false, Message = "Zaten devam eden bir yedekleme işlemi mevcut." };
                }
                _isRunning = true;
            }

            BackupResult result = new BackupResult();
            DateTime startTime = DateTime.Now;

            try
            {
                Notify("=== Yedekleme İşlemi Başlatıldı ===");

                // The license check runs before any folder, connection or state work. A refusal
                // returns at once, and the finally still clears the running flag.
                if (!await ValidateLicenseEngineAsync(config))
                {
                    result.IsSuccess = false;
                    result.Message = "Lisans doğrulanamadığı için yedekleme işlemi durduruldu.";
                    NotifyError(result.Message);
                    return result;
                }

                // The configured selection is the default. A resumed state with a non-empty
                // TargetDatabases list replaces it, so a resumed job keeps the original database
                // list even if the configuration has changed since.
                List<string> dbs = config.Database.SelectedDatabases ?? new List<string>();
                if (existingState != null && existingState.TargetDatabases.Any())
                {
                    dbs = existingState.TargetDatabases;
                }

                if (!dbs.Any())
                {
                    result.IsSuccess = false;
                    result.Message = "Yedeklenecek veritabanı seçilmemiş.";
                    NotifyError(result.Message);
                    return result;
                }

                string serverName = config.Database.SqlInstance;
                string username = config.Database.Username;
                string password = config.Database.Password;

                // Only the server name is required here. An empty username or password is passed
                // on as is and surfaces later as a connection failure.
                if (string.IsNullOrWhiteSpace(serverName))
                {
                    result.IsSuccess = false;
                    result.Message = "SQL Sunucu adresi tanımlanmamış.";
                    NotifyError(result.Message);
                    return result;
                }

                // Initialize Backup State
                BackupState currentState = existingState ?? new BackupState
                {
                    JobId = Guid.NewGuid().ToString(),
                    StartTime = startTime,
                    TargetDatabases = new List<string>(dbs),
                    CurrentStep = "Backup"
                };

                // The state is saved before any work starts, so an interrupted run still leaves a
                // job record with its target list. For a resumed job this rewrites the loaded
                // state unchanged.
                BackupStateManager.SaveState(currentState);

                // 1. Ensure daily backup folder exists
                string todayStr = DateTime.Now.ToString("dd.MM.yyyy_HH.mm");
                // An empty configured directory falls back to a fixed path on drive C.
                string baseFolder = string.IsNullOrWhiteSpace(config.Storage.BackupDirectory)
                    ? @"C:\ZIRVEYEDEK\YEDEKLER\"
                    : config.Storage.BackupDirectory;

                // The subfolder name comes from the current minute in the dd.MM.yyyy_HH.mm format.
                // A resumed run therefore writes its new files into a fresh folder, while ZIPs
                // from the earlier run stay where they were and remain listed in CreatedZipFiles
                // for upload.
                string dailyBackupFolder = Path.Combine(baseFolder, todayStr);
                // If the folder cannot be created, the run returns a failure. The saved state
                // stays on disk, so the job can still be resumed.
                try
                {
                    if (!Directory.Exists(dailyBackupFolder))
                    {
                        Directory.CreateDirectory(dailyBackupFolder);
                    }
                }
                catch (Exception dirEx)
                {
                    NotifyError("Yedekleme hedef klasörü oluşturulamadı: " + dirEx.Message);
                    result.IsSuccess = false;
                    result.Message = "Hedef klasör oluşturulamadı: " + dirEx.Message;
                    return result;
                }

                // 2. Connect to SQL Server
                var builder = new SqlConnectionStringBuilder
                {
                    DataSource = serverName,
                    InitialCatalog = "master",
                    UserID = username,
                    Password = password,
                    ConnectTimeout = 30,
                    TrustServerCertificate = true,
                    Encrypt = false
                };

                // Connects to master, because the BACKUP statements name each database explicitly
                // and need no database context.
                string connectionString = builder.ConnectionString;
                // Up to three attempts, with a 5-second pause between them and none after the
                // last. In the worst case that is three 30-second connect timeouts plus 10 seconds
                // of waiting.
                int maxRetries = 3;
                int retryCount = 0;
                SqlConnection? connection = null;

                while (retryCount < maxRetries)
                {
                    try
                    {
                        Notify($"SQL Server bağlantısı kuruluyor... (Deneme {retryCount + 1}/{maxRetries})");
                        connection = new SqlConnection(connectionString);
                        await connection.OpenAsync();
                        Notify("SQL Server bağlantısı başarıyla sağlandı.");
                        break;
                    }
                    catch (Exception connEx)
                    {
                        // A failed connection object is disposed and set to null, so each attempt
                        // starts fresh and a null after the loop means every attempt failed.
                        connection?.Dispose();
                        connection = null;
                        NotifyError($"SQL Server bağlantı denemesi {retryCount + 1} başarısız: {connEx.Message}");
                        retryCount++;
                        if (retryCount < maxRetries)
                        {
                            Notify("5 saniye sonra tekrar denenecek...");
                            await Task.Delay(5000);
                        }
                    }
                }

                if (connection == null)
                {
                    result.IsSuccess = false;
                    result.Message = $"SQL Server'a {maxRetries} deneme sonrasında bağlanılamadı.";
                    return result;
                }

                // The using disposes this connection after the database loop. GetDatabaseFilePath
                // opens its own separate connection for each database.
                using (connection)
                {
                    // For a new job this list is a copy of dbs. For a resumed job it is the saved
                    // list.
                    foreach (string dbName in currentState.TargetDatabases)
                    {
                        // Databases finished by an earlier run are counted as successful without
                        // producing a new file. Their ZIPs from that run are still in
                        // CreatedZipFiles.
                        if (currentState.CompletedDatabases.Contains(dbName))
                        {
                            Notify("Daha önce tamamlandığı için atlandı: " + dbName);
                            result.SuccessfulDatabases.Add(dbName);
                            continue;
                        }

                        try
                        {
                            Notify("Yedekleniyor: " + dbName);

                            // The timestamp is taken per database, so two databases backed up in
                            // different minutes get different suffixes.
                            string dateTimeStr = DateTime.Now.ToString("yyyyMMdd_HH_mm");
                            // Every file name is prefixed with the bucket name, or with the fixed
                            // prefix when no bucket is set.
                            string pattern = string.IsNullOrWhiteSpace(config.Cloud.BucketName) ? "PRILENOR" : config.Cloud.BucketName;
                            
                            // For example, with pattern "acme" and database "Sales" at 14:05, the
                            // files are acme_Sales_yyyyMMdd_14_05.zip and
                            // Sales_yyyyMMdd_14_05.uck, both in the daily folder.
                            string individualZipFile = Path.Combine(dailyBackupFolder, $"{pattern}_{dbName}_{dateTimeStr}.zip");
                            string backupFile = Path.Combine(dailyBackupFolder, dbName + "_" + dateTimeStr + ".uck");

                            // Names are spliced into T-SQL, so each is escaped for its context.
                            // Inside [...] a ] is doubled, so "a]b" becomes [a]]b]. Inside N'...'
                            // a quote is doubled, so "O'Neil" becomes O''Neil.
                            string escapedDbName = dbName.Replace("]", "]]");
                            string escapedBackupFile = backupFile.Replace("'", "''");
                            string escapedDbNameStr = dbName.Replace("'", "''");

                            // TO DISK paths are resolved by the SQL Server service, not by this
                            // process. The File.Exists check below finds the file only when the
                            // same path is also reachable from here, as with a local instance.
                            string backupSql = $@"
BACKUP DATABASE [{escapedDbName}]
TO DISK = N'{escapedBackupFile}'
WITH NAME = N'{escapedDbNameStr} Backup',
     DESCRIPTION = N'Full Backup at {DateTime.Now:yyyy-MM-dd HH:mm:ss}',
     MEDIANAME = N'MyBackupMedia',
     STATS = 10;";

                            using (SqlCommand cmd = new SqlCommand(backupSql, connection))
                            {
                                // A timeout of 0 means no limit, so a large database backup is
                                // never cut off by the command timeout.
                                cmd.CommandTimeout = 0;
                                await cmd.ExecuteNonQueryAsync();
                            }

                            // A database counts as done only when the backup file exists
                            // afterwards. If the file is missing, the database counts as failed.
                            if (!File.Exists(backupFile))
                            {
                                NotifyError(dbName + " veritabanı yedek dosyası bulunamadı: " + backupFile);
                                result.FailedDatabases.Add(dbName + " (Yedek dosyası oluşturulamadı)");
                            }
                            else
                            {
                                // Returns null on any lookup error. The ZIP entries then go under
                                // the "Genel" folder and no .ini files are collected.
                                string? dbPath = GetDatabaseFilePath(serverName, username, password, dbName);
                                string zipFolder = "Genel";
                                if (!string.IsNullOrEmpty(dbPath))
                                {
                                    // Uses the name of the directory that holds the returned data
                                    // file. For example, D:\Data\Firm01\Sales.mdf gives the folder
                                    // "Firm01".
                                    zipFolder = Path.GetFileName(Path.GetDirectoryName(dbPath)) ?? "Genel";
                                }
                                
                                // For example, "Firm01/Sales_yyyyMMdd_14_05.uck". AddFileToZipSafe
                                // splits the folder part back off this name.
                                string entryName = zipFolder + "/" + Path.GetFileName(backupFile);
                                // Each call opens, updates and saves the ZIP on disk, so the
                                // archive is rewritten once for the backup file and once for each
                                // .ini file.
                                AddFileToZipSafe(individualZipFile, backupFile, entryName, config.Storage.ZipPassword);

                                if (!string.IsNullOrEmpty(dbPath))
                                {
                                    string? dbDir = Path.GetDirectoryName(dbPath);
                                    if (!string.IsNullOrEmpty(dbDir) && Directory.Exists(dbDir))
                                    {
                                        // Only .ini files directly in the data file's directory
                                        // are taken, and only when this process can see that
                                        // directory. They share the backup file's folder inside
                                        // the ZIP.
                                        string[] iniFiles = Directory.GetFiles(dbDir, "*.ini", SearchOption.TopDirectoryOnly);
                                        foreach (string ini in iniFiles)
                                        {
                                            string iniEntryName = zipFolder + "/" + Path.GetFileName(ini);
                                            AddFileToZipSafe(individualZipFile, ini, iniEntryName, config.Storage.ZipPassword);
                                        }
                                    }
                                }

                                // Delete raw .uck file immediately after adding to ZIP
                                try
                                {
                                    // A failed delete is ignored, and the raw backup file is left
                                    // in the daily folder.
                                    File.Delete(backupFile);
                                }
                                catch { }

                                // The ZIP and the completed database are recorded and saved before
                                // the database counts as successful. After a crash past this
                                // point, a resumed run skips the database.
                                currentState.CreatedZipFiles.Add(individualZipFile);
                                currentState.CompletedDatabases.Add(dbName);
                                BackupStateManager.SaveState(currentState);

                                result.SuccessfulDatabases.Add(dbName);
                                result.CreatedFiles.Add(individualZipFile);
                                Notify("Veritabanı yedeği ve ZIP arşivi hazır: " + dbName);
                            }
                        }
                        catch (Exception dbEx)
                        {
                            // Any failure while backing up, zipping or listing .ini files lands
                            // here. The database is not marked complete, so a resumed run tries it
                            // again, and the loop moves on to the next database.
                            NotifyError(dbName + " veritabanı yedeği alınamadı: " + dbEx.Message);
                            result.FailedDatabases.Add(dbName + " (" + dbEx.Message + ")");
                        }
                    }
                }

                // 3. Process Extra Folders
                if (config.Storage.ExtraFolders != null && config.Storage.ExtraFolders.Any() && !currentState.CompletedDatabases.Contains("EXTRA_FOLDERS_DONE"))
                {
                    // The "EXTRA_FOLDERS_DONE" marker is stored in CompletedDatabases so that a
                    // resumed run skips this step. It never appears in TargetDatabases, so the
                    // database loop never sees it.
                    try
                    {
                        Notify("Ek klasörler arşivleniyor...");
                        string dateTimeStr = DateTime.Now.ToString("yyyyMMdd_HH_mm");
                        string pattern = string.IsNullOrWhiteSpace(config.Cloud.BucketName) ? "PRILENOR" : config.Cloud.BucketName;
                        string extraZipPath = Path.Combine(dailyBackupFolder, pattern + "_EkKlasorler_" + dateTimeStr + ".zip");

                        // Stays false when no file could be added. In that case no ZIP is saved
                        // and the marker is not set, so a later resumed run retries the step.
                        bool added = false;
                        using (ZipFile extraZip = new ZipFile())
                        {
                            // Zip64 is switched on only when an entry or the archive needs it, for
                            // example beyond 4 GB.
                            extraZip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                            if (!string.IsNullOrEmpty(config.Storage.ZipPassword))
                            {
                                // Setting these on the archive before any AddFile call encrypts
                                // every entry added afterwards with AES-256.
                                extraZip.Password = config.Storage.ZipPassword;
                                extraZip.Encryption = EncryptionAlgorithm.WinZipAes256;
                            }

                            foreach (string folder in config.Storage.ExtraFolders)
                            {
                                if (Directory.Exists(folder))
                                {
                                    // Lists all files recursively up front. If a subdirectory
                                    // cannot be read, the exception reaches the outer catch and
                                    // the whole extra-folder step is skipped.
                                    string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                                    // A folder path that ends in a separator has an empty file
                                    // name, so its files go directly under EkKlasorler.
                                    string folderName = Path.GetFileName(folder);
                                    
                                    foreach (string file in files)
                                    {
                                        try
                                        {
                                            string relPath = file.Substring(folder.Length).TrimStart('\\', '/');
                                            string subDir = Path.GetDirectoryName(relPath) ?? "";
                                            string zipDir = string.IsNullOrEmpty(subDir) ? Path.Combine("EkKlasorler", folderName).Replace('\\', '/') : Path.Combine("EkKlasorler", folderName, subDir).Replace('\\', '/');

                                            extraZip.AddFile(file, zipDir);
                                            added = true;
                                        }
                                        catch (Exception fileEx)
                                        {
                                            // A failure on one file is logged, and the remaining
                                            // files are still added.
                                            NotifyError("Ek dosya listeleme hatası " + file + ": " + fileEx.Message);
                                        }
                                    }
                                }
                            }

                            if (added)
                            {
                                // The archive is written once, after every file has been added.
                                extraZip.Save(extraZipPath);
                            }
                        }

                        if (added)
                        {
                            currentState.CreatedZipFiles.Add(extraZipPath);
                            currentState.CompletedDatabases.Add("EXTRA_FOLDERS_DONE");
                            BackupStateManager.SaveState(currentState);
                            result.CreatedFiles.Add(extraZipPath);
                            Notify("Ek klasörler başarıyla arşivlendi.");
                        }
                    }
                    catch (Exception folderEx)
                    {
                        // A failure in this step is only logged. It does not change IsSuccess,
                        // which depends on databases and uploads alone.
                        NotifyError("Ek klasör yedekleme hatası: " + folderEx.Message);
                    }
                }

                // 4. Generate Summary Report File
                try
                {
                    // One report per run, named after the current minute. It lists the result's
                    // success and failure lists, so databases skipped on resume appear as
                    // successful. The report is not added to any ZIP and is not uploaded.
                    string reportPath = Path.Combine(dailyBackupFolder, $"YedeklemeRaporu_{DateTime.Now:yyyyMMdd_HHmm}.txt");
                    using (StreamWriter writer = new StreamWriter(reportPath, false, System.Text.Encoding.UTF8))
                    {
                        writer.WriteLine("================ ZENVATRO BACKUP RAPORU ================");
                        writer.WriteLine($"Tarih/Saat : {DateTime.Now:dd.MM.yyyy HH:mm:ss}");
                        writer.WriteLine("======================================================");
                        writer.WriteLine();
                        writer.WriteLine("--- BAŞARILI YEDEKLENENLER ---");
                        if (result.SuccessfulDatabases.Any())
                        {
                            foreach (string db in result.SuccessfulDatabases)
                            {
                                writer.WriteLine("- " + db + " [BAŞARILI]");
                            }
                        }
                        else
                        {
                            writer.WriteLine("Yok.");
                        }

                        writer.WriteLine();
                        writer.WriteLine("--- BAŞARISIZ OLANLAR (HATA) ---");
                        if (result.FailedDatabases.Any())
                        {
                            foreach (string fail in result.FailedDatabases)
                            {
                                writer.WriteLine("- " + fail + " [HATA]");
                            }
                        }
                        else
                        {
                            writer.WriteLine("Yok.");
                        }
                    }
                    Notify("Yedekleme raporu oluşturuldu: " + Path.GetFileName(reportPath));
                }
                catch (Exception reportEx)
                {
                    NotifyError("Rapor oluşturulamadı: " + reportEx.Message);
                }

                // 5. Cloud Upload (MinIO S3)
                currentState.CurrentStep = "Upload";
                // The step is saved as "Upload" before any upload starts, so an interrupted upload
                // phase is visible in the state file.
                BackupStateManager.SaveState(currentState);

                int failedUploads = 0;
                List<string> uploadErrors = new List<string>();

                // Skipped entirely in local-only mode or when no ZIP was created. In both cases
                // failedUploads stays 0.
                if (!config.Cloud.OnlyLocalBackup && currentState.CreatedZipFiles.Any())
                {
                    Notify("Bulut (MinIO S3) aktarımı başlatılıyor...");
                    // Returns null when the endpoint or access key is empty, or when building the
                    // client throws.
                    IMinioClient minioClient = BuildMinioClient(config.Cloud);
                    if (minioClient != null)
                    {
                        int uploadIdx = 0;
                        int totalFiles = currentState.CreatedZipFiles.Count;

                        // Walks every ZIP of the job, including those from earlier runs. Files
                        // already uploaded are skipped, and so are files missing from disk; a
                        // missing file counts neither as uploaded nor as failed.
                        foreach (string zipFile in currentState.CreatedZipFiles)
                        {
                            uploadIdx++;
                            if (!currentState.UploadedFiles.Contains(zipFile) && File.Exists(zipFile))
                            {
                                Notify($"Dosya buluta yükleniyor ({uploadIdx}/{totalFiles}): {Path.GetFileName(zipFile)}");
                                // The object goes under a folder named after today's date in the
                                // dd.MM.yyyy format, not the job's start date.
                                bool uploaded = await UploadFileToMinioAsync(minioClient, config.Cloud.BucketName, zipFile, DateTime.Now.ToString("dd.MM.yyyy"));
                                if (uploaded)
                                {
                                    currentState.UploadedFiles.Add(zipFile);
                                    BackupStateManager.SaveState(currentState);
                                    Notify("Bulut yüklemesi tamamlandı: " + Path.GetFileName(zipFile));
                                }
                                else
                                {
                                    failedUploads++;
                                    uploadErrors.Add(Path.GetFileName(zipFile));
                                    NotifyError("Bulut yüklemesi başarısız oldu: " + Path.GetFileName(zipFile));
                                }
                                // A one-second pause follows every upload attempt, whether it
                                // succeeded or not.
                                await Task.Delay(1000);
                            }
                        }
                    }
                    else
                    {
                        NotifyError("MinIO istemcisi başlatılamadığı için bulut yüklemesi atlandı.");
                        // Every created ZIP counts as failed here, including any already uploaded
                        // by an earlier run.
                        failedUploads = currentState.CreatedZipFiles.Count;
                    }
                }
                else
                {
                    Notify("Bulut yüklemesi atlandı (Sadece Yerel Yedek Modu Etkin).");
                }

                result.FailedUploadsCount = failedUploads;

                // Success needs all three conditions. For example, one failed database with all
                // uploads done still fails, and so does a run in which no database succeeded at
                // all.
                bool isEverythingOk = (failedUploads == 0) && !result.FailedDatabases.Any() && result.SuccessfulDatabases.Any();
                result.IsSuccess = isEverythingOk;

                if (isEverythingOk)
                {
                    // The state file is deleted right after this, so IsFinished is never written
                    // to disk. A missing state file is what marks a finished job.
                    currentState.IsFinished = true;
                    // The state file is cleared only on full success. After any failure it stays,
                    // holding completed databases and uploads for a resume.
                    BackupStateManager.ClearState();
                    result.Message = config.Cloud.OnlyLocalBackup ? "Yerel yedekleme başarıyla tamamlandı." : "Yedekleme ve bulut yükleme başarıyla tamamlandı.";
                    Notify(result.Message);

                    if (config.Notification.EmailEnabled)
                    {
                        string dbListHtml = string.Join("<br/>", result.SuccessfulDatabases.Select(d => "- " + d + " [BAŞARILI]"));
                        string fileListHtml = string.Join("<br/>", currentState.CreatedZipFiles.Select(f => Path.GetFileName(f) + " (" + EmailService.GetFriendlyFileSize(f) + ")"));
                        string uploadStatus = config.Cloud.OnlyLocalBackup ? "Yerel Yedekleme Modu (Bulut Atlandı)" : "Buluta Başarıyla Yüklendi";

                        // The email is sent on a background task that is not awaited, so the
                        // result returns without waiting for it and errors from the send are not
                        // seen here.
                        _ = Task.Run(() => EmailService.SendSuccessEmailAsync(dbListHtml, fileListHtml, startTime, DateTime.Now, uploadStatus));
                    }
                }
                else
                {
                    // The message reports the number of failed databases and the number of failed
                    // uploads.
                    result.Message = $"Yedekleme kısmen veya tamamen başarısız oldu. (Hatalı DB: {result.FailedDatabases.Count}, Yüklenemeyen: {failedUploads})";
                    NotifyError(result.Message);

                    if (config.Notification.EmailEnabled)
                    {
                        string dbErrorsHtml = string.Join("<br/>", result.FailedDatabases);
                        string uploadErrorsHtml = string.Join("<br/>", uploadErrors);

                        _ = Task.Run(() => EmailService.SendFailureEmailAsync(dbErrorsHtml, uploadErrorsHtml, startTime, DateTime.Now));
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any unexpected exception ends the run as failed. The saved state is left on disk
                // for a resume.
                NotifyError("Yedekleme motoru genel hatası: " + ex.Message);
                result.IsSuccess = false;
                result.Message = "Genel Hata: " + ex.Message;
                return result;
            }
            finally
            {
                // Runs for every path that took the flag, including the early returns, so the next
                // call can start.
                lock (_syncLock)
                {
                    _isRunning = false;
                }
                Notify("=== Yedekleme İşlemi Sona Erdi ===");
            }
        }

        /// <summary>
        /// Opens the ZIP if it exists, otherwise creates it, then adds one file and saves the whole
        /// archive back to zipPath. An entry that is already present makes the call a no-op, so
        /// repeated calls for the same file are harmless. Errors are logged and rethrown to the
        /// caller.
        /// </summary>
        public static void AddFileToZipSafe(string zipPath, string filePath, string entryName, string? password)
        {
            try
            {
                bool exists = File.Exists(zipPath);
                using (ZipFile zip = exists ? ZipFile.Read(zipPath) : new ZipFile())
                {
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    // The archive-level settings apply to entries added through this ZipFile
                    // object. The entry is also set explicitly below.
                    if (!string.IsNullOrEmpty(password))
                    {
                        zip.Password = password;
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    }

                    if (exists && zip.ContainsEntry(entryName))
                    {
                        // Returning inside the using skips Save, so the archive on disk is left
                        // untouched.
                        return; // Already exists in zip
                    }

                    // The library stores the file under this directory using the file's own name.
                    // For example, "Firm01/Sales.uck" gives dirPart "Firm01". The file part of
                    // entryName must therefore match filePath's name, which holds for both
                    // callers.
                    string dirPart = Path.GetDirectoryName(entryName.Replace("/", "\\")) ?? "";
                    if (exists)
                    {
                        // Used for an existing archive, where an entry with the same name is
                        // replaced if present and added if not.
                        ZipEntry entry = zip.UpdateFile(filePath, dirPart);
                        if (!string.IsNullOrEmpty(password))
                        {
                            entry.Password = password;
                            entry.Encryption = EncryptionAlgorithm.WinZipAes256;
                        }
                    }
                    else
                    {
                        ZipEntry entry = zip.AddFile(filePath, dirPart);
                        if (!string.IsNullOrEmpty(password))
                        {
                            entry.Password = password;
                            entry.Encryption = EncryptionAlgorithm.WinZipAes256;
                        }
                    }
                    
                    // Save rewrites the archive file, so its cost grows with the archive's size on
                    // every call.
                    zip.Save(zipPath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Zip Add Error (" + entryName + "): " + ex.Message);
                // A bare throw keeps the original stack trace. The per-database catch in
                // RunBackupAsync then records the failure.
                throw;
            }
        }

        /// <summary>
        /// The endpoint is passed as given, and SSL is always turned on. The caller treats a null
        /// return as "no cloud upload".
        /// </summary>
        private static IMinioClient BuildMinioClient(CloudSettings cloud)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(cloud.Endpoint) || string.IsNullOrWhiteSpace(cloud.AccessKey))
                    return null!;

                return new MinioClient()
                    .WithEndpoint(cloud.Endpoint)
                    .WithCredentials(cloud.AccessKey, cloud.SecretKey)
                    .WithSSL(true)
                    .Build();
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("MinIO Client Build Error: " + ex.Message);
                return null!;
            }
        }

        private static async Task<bool> UploadFileToMinioAsync(IMinioClient minio, string bucketName, string filePath, string dateFolder)
        {
            // An empty dateFolder puts the object directly under "yedekler".
            string folder = string.IsNullOrEmpty(dateFolder) ? "yedekler" : "yedekler/" + dateFolder;
            string objectName = folder + "/" + Path.GetFileName(filePath);

            try
            {
                var args = new PutObjectArgs()
                    .WithBucket(bucketName)
                    .WithObject(objectName)
                    .WithFileName(filePath)
                    .WithContentType("application/zip");

                await minio.PutObjectAsync(args).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("MinIO upload error for " + filePath + ": " + ex.Message);
                try
                {
                    var statArgs = new StatObjectArgs().WithBucket(bucketName).WithObject(objectName);
                    var stat = await minio.StatObjectAsync(statArgs).ConfigureAwait(false);
                    // Only an exact byte-count match counts as success. A partial object, or a
                    // leftover object of a different size, returns false.
                    if (stat != null && stat.Size == new FileInfo(filePath).Length)
                    {
                        Logger.WriteLog("Upload verified successfully despite exception: " + objectName);
                        return true;
                    }
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Opens its own connection, with a 15-second timeout, and runs synchronously. The name is
        /// passed as a parameter to DB_ID. An unknown name gives NULL, so no rows match and
        /// ExecuteScalar returns null. Any exception also yields null.
        /// </summary>
        private static string? GetDatabaseFilePath(string server, string user, string pass, string dbName)
        {
            try
            {
                var builder = new SqlConnectionStringBuilder
                {
                    DataSource = server,
                    InitialCatalog = "master",
                    UserID = user,
                    Password = pass,
                    ConnectTimeout = 15,
                    TrustServerCertificate = true,
                    Encrypt = false
                };

                using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    // A database has several files in sys.master_files. TOP 1 with no ORDER BY
                    // returns one of them, and only that file's directory is used.
                    string query = "SELECT TOP 1 physical_name FROM sys.master_files WHERE database_id = DB_ID(@dbName)";
                    using (SqlCommand cmd = new SqlCommand(query, connection))
                    {
                        cmd.Parameters.AddWithValue("@dbName", dbName);
                        object result = cmd.ExecuteScalar();
                        return result?.ToString();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the license server accepts the bucket name, or the fixed
        /// fallback, together with the drive serial number. A missing connection, a rejection or
        /// any exception returns false, with the reason written to the error log.
        /// </summary>
        public static async Task<bool> ValidateLicenseEngineAsync(AppConfig config)
        {
            string hwId = HardwareInfo.GetHardDriveSerialNumber();
            string bucketName = string.IsNullOrWhiteSpace(config.Cloud.BucketName) ? "PRILENOR" : config.Cloud.BucketName;

            // Yerel cache/offline fallback dosyasını temizle ve devre dışı bırak
            string cachePath = @"C:\ZIRVEYEDEK\license.cache";
            // Delete errors are ignored, and the check goes on either way.
            try
            {
                if (File.Exists(cachePath))
                {
                    File.Delete(cachePath);
                }
            }
            catch { }

            // İnternet bağlantısı kontrolü
            if (!IsInternetAvailable())
            {
                // Without reachability the check fails at once and the license server is not
                // contacted.
                Logger.WriteErrorLog("İnternet bağlantısı bulunamadı. Lisans doğrulaması için aktif internet bağlantısı zorunludur.");
                return false;
            }

            // Sunucu API üzerinden kontrol
            try
            {
                // The server's answer alone decides the result, and no local copy of it is kept.
                LicenseVerificationResult result = await LicenseApiClient.VerifyLicenseAsync(bucketName, hwId);
                if (result.IsValid)
                {
                    Logger.WriteLog("Lisans sunucu üzerinden başarıyla doğrulandı (" + result.Owner + ").");
                    return true;
                }
                else
                {
                    Logger.WriteErrorLog("Lisans sunucu tarafından reddedildi: " + result.Reason);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Sunucudan lisans doğrulanırken hata oluştu: " + ex.Message);
                return false;
            }
        }

        public static bool IsInternetAvailable()
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = ping.Send(Environment.GetEnvironmentVariable("SOLDANO_PING_HOST") ?? "8.8.8.8", 1500);
                    if (reply.Status == IPStatus.Success)
                        return true;
                }
            }
            catch { }

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // When the URL names no port, Uri supplies the scheme's default, for example
                    // 443 for https.
                    Uri api = new Uri(LicenseApiClient.BaseApiUrl);
                    IAsyncResult result = client.BeginConnect(api.Host, api.Port, null, null);
                    bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(3));
                    if (success && client.Connected)
                    {
                        // EndConnect completes the pending connect, once the wait and Connected
                        // have both confirmed it.
                        client.EndConnect(result);
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }
    }

    /// <summary>
    /// Outcome of one RunBackupAsync call. SuccessfulDatabases and FailedDatabases feed the report
    /// and the emails. Failed entries carry the reason in parentheses after the name.
    /// </summary>
    public class BackupResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = "";
        public List<string> SuccessfulDatabases { get; set; } = new List<string>();
        public List<string> FailedDatabases { get; set; } = new List<string>();
        /// <summary>
        /// Holds only the ZIPs created in this run. ZIPs from earlier runs of a resumed job are not
        /// included.
        /// </summary>
        public List<string> CreatedFiles { get; set; } = new List<string>();
        public int FailedUploadsCount { get; set; }
    }
}
