/*
 * Persists a BackupState as indented JSON in a single file under the user's application-data
 * folder, so a job interrupted part-way can be loaded again and passed back to the backup engine
 * to resume. Saving, loading and clearing share one lock, and each logs and swallows its own I/O
 * errors, so callers never see an exception from them. A null from LoadState means either no file
 * or an unreadable one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SOLDANO
{
    public class BackupState
    {
        public string JobId { get; set; } = "";
        public DateTime StartTime { get; set; }
        public List<string> TargetDatabases { get; set; } = new List<string>();
        /// <summary>
        /// Besides database names, this list also holds the marker the engine adds when the
        /// extra-folder archive is done.
        /// </summary>
        public List<string> CompletedDatabases { get; set; } = new List<string>();
        public string CurrentStep { get; set; } = ""; // Backup / Upload
        public string CreatedZipFilePath { get; set; } = "";
        public List<string> CreatedZipFiles { get; set; } = new List<string>();
        public List<string> UploadedFiles { get; set; } = new List<string>();
        public bool IsFinished { get; set; }
    }

    public static class BackupStateManager
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// Falls back to a fixed path on drive C when no application-data folder is available, for
        /// example under an account without a profile.
        /// </summary>
        private static string GetStateFilePath()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (string.IsNullOrEmpty(appData))
                return @"C:\ZIRVEYEDEK\backup_state.json";
            return Path.Combine(appData, "Zenvatro Backup", "backup_state.json");
        }

        public static void SaveState(BackupState state)
        {
            // A null state is ignored, and the file on disk keeps its previous contents.
            if (state == null) return;
            try
            {
                lock (_lock)
                {
                    string path = GetStateFilePath();
                    string? dir = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    // The whole state is serialized on every call, and WriteAllText replaces the
                    // earlier file contents.
                    string json = JsonConvert.SerializeObject(state, Formatting.Indented);
                    File.WriteAllText(path, json);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("State save error: " + ex.Message);
            }
        }

        public static BackupState? LoadState()
        {
            try
            {
                lock (_lock)
                {
                    string path = GetStateFilePath();
                    if (File.Exists(path))
                    {
                        string json = File.ReadAllText(path);
                        // Malformed JSON throws and is caught below, which gives null. A file
                        // holding only "null" also deserializes to null.
                        return JsonConvert.DeserializeObject<BackupState>(json);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("State load error: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Deleting a file that does not exist is a no-op. After this call, LoadState returns null.
        /// </summary>
        public static void ClearState()
        {
            try
            {
                lock (_lock)
                {
                    string path = GetStateFilePath();
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("State clear error: " + ex.Message);
            }
        }
    }
}
