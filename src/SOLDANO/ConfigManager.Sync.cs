using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SOLDANO
{
    public static partial class ConfigManager
    {
        /// <summary>
        /// Writes config.json from Properties.Settings and the extra folder file. Fields that
        /// Settings has no value for (Cloud.Endpoint, the mail server, Schedule.Enabled) keep what
        /// the file holds.
        /// </summary>
        public static void SyncFromSettings()
        {
            var settings = Properties.Settings.Default;
            AppConfig config = Load();

            config.Database.SqlInstance = settings.SqlInstance;
            config.Database.Username = settings.Username;
            config.Database.Password = settings.Password;
            config.Database.SelectedDatabases = SplitList(settings.SelectedDatabases);

            config.Schedule.Hour = settings.BackupHour;
            config.Schedule.Minute = settings.BackupMinute;
            config.Schedule.DaysOfWeek = SplitList(settings.SelectedDays);

            config.Storage.BackupDirectory = settings.BackupDirectory;
            config.Storage.ZipPassword = settings.ZipPassword;
            config.Storage.ExtraFolders = File.Exists(ExtraFoldersFilePath)
                ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(ExtraFoldersFilePath)) ?? new List<string>()
                : new List<string>();

            config.Cloud.AccessKey = settings.MinioAccessKey;
            config.Cloud.SecretKey = settings.MinioSecretKey;
            config.Cloud.BucketName = settings.MinioBucketName;
            config.Cloud.OnlyLocalBackup = settings.OnlyLocalBackup;

            config.Notification.EmailEnabled = settings.EmailNotificationEnabled;
            config.Notification.RecipientEmail = settings.RecipientEmail;

            Save(config);
        }

        /// <summary>
        /// The names of a comma-separated Settings list (days, databases), trimmed, empties dropped.
        /// </summary>
        internal static List<string> SplitList(string value)
        {
            return (value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }
    }
}
