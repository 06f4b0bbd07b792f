/*
 * Defines the application's settings as a tree of plain objects: a root holding database,
 * schedule, storage, cloud and notification sections, plus a separate shape for an update-check
 * reply. Every property is an auto-property with an initializer, so a freshly built root has every
 * section and every list non-null without further setup.
 */
using System;
using System.Collections.Generic;

namespace SOLDANO
{
    public class AppConfig
    {
        /// <summary>
        /// Each section is created up front, so code can read nested values directly on a new
        /// AppConfig without null checks, unless a caller later assigns null.
        /// </summary>
        public DatabaseSettings Database { get; set; } = new DatabaseSettings();
        public ScheduleSettings Schedule { get; set; } = new ScheduleSettings();
        public StorageSettings Storage { get; set; } = new StorageSettings();
        public CloudSettings Cloud { get; set; } = new CloudSettings();
        public NotificationSettings Notification { get; set; } = new NotificationSettings();
    }

    public class ScheduleSettings
    {
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Hour and Minute default to 13:00, and nothing here limits their range, so any int that
        /// is assigned is kept as is.
        /// </summary>
        public int Hour { get; set; } = 13;

        public int Minute { get; set; } = 0;

        public List<string> DaysOfWeek { get; set; } = new List<string>();
    }

    public class StorageSettings
    {
        /// <summary>
        /// A verbatim string ending in a backslash, so a file name can be appended directly.
        /// </summary>
        public string BackupDirectory { get; set; } = @"C:\ZIRVEYEDEK\YEDEKLER\";
        public string ZipPassword { get; set; } = "";
        public List<string> ExtraFolders { get; set; } = new List<string>();
    }

    public class NotificationSettings
    {
        public bool EmailEnabled { get; set; } = false;
        public string RecipientEmail { get; set; } = "";
        // Mail server used by EmailService; Settings has no value for these.
        public string SmtpServer { get; set; } = "";
        /// <summary>
        /// The port defaults to 587, while the server and sender fields start empty.
        /// </summary>
        public int SmtpPort { get; set; } = 587;
        public string SenderEmail { get; set; } = "";
        public string SenderPassword { get; set; } = "";
    }

    public class DatabaseSettings
    {
        public string SqlInstance { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<string> SelectedDatabases { get; set; } = new List<string>();
    }

    public class CloudSettings
    {
        /// <summary>
        /// The default endpoint is kept even when the access keys are still empty.
        /// </summary>
        public string Endpoint { get; set; } = "s3.storage.example";
        public string AccessKey { get; set; } = "";
        public string SecretKey { get; set; } = "";
        public string BucketName { get; set; } = "";
        public bool OnlyLocalBackup { get; set; } = false;
    }

    public class UpdateCheckResponse
    {
        public string LatestVersion { get; set; } = "";
        public string Description { get; set; } = "";
        public string DownloadUrl { get; set; } = "";
    }
}
