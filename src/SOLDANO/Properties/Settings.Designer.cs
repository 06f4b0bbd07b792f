namespace SOLDANO.Properties
{
    /// <summary>
    /// User-scoped application settings, saved per user by Save().
    /// </summary>
    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string SqlInstance { get => (string)this[nameof(SqlInstance)]; set => this[nameof(SqlInstance)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Username { get => (string)this[nameof(Username)]; set => this[nameof(Username)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Password { get => (string)this[nameof(Password)]; set => this[nameof(Password)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue(@"C:\ZIRVEYEDEK\YEDEKLER\")]
        public string BackupDirectory { get => (string)this[nameof(BackupDirectory)]; set => this[nameof(BackupDirectory)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string ZipPassword { get => (string)this[nameof(ZipPassword)]; set => this[nameof(ZipPassword)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("13")]
        public int BackupHour { get => (int)this[nameof(BackupHour)]; set => this[nameof(BackupHour)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int BackupMinute { get => (int)this[nameof(BackupMinute)]; set => this[nameof(BackupMinute)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string SelectedDays { get => (string)this[nameof(SelectedDays)]; set => this[nameof(SelectedDays)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string SelectedDatabases { get => (string)this[nameof(SelectedDatabases)]; set => this[nameof(SelectedDatabases)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string SavedDatabaseList { get => (string)this[nameof(SavedDatabaseList)]; set => this[nameof(SavedDatabaseList)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string MinioAccessKey { get => (string)this[nameof(MinioAccessKey)]; set => this[nameof(MinioAccessKey)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string MinioSecretKey { get => (string)this[nameof(MinioSecretKey)]; set => this[nameof(MinioSecretKey)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string MinioBucketName { get => (string)this[nameof(MinioBucketName)]; set => this[nameof(MinioBucketName)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool EmailNotificationEnabled { get => (bool)this[nameof(EmailNotificationEnabled)]; set => this[nameof(EmailNotificationEnabled)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string RecipientEmail { get => (string)this[nameof(RecipientEmail)]; set => this[nameof(RecipientEmail)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool OnlyLocalBackup { get => (bool)this[nameof(OnlyLocalBackup)]; set => this[nameof(OnlyLocalBackup)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("0001-01-01T00:00:00")]
        public global::System.DateTime LastBackupCheckTime { get => (global::System.DateTime)this[nameof(LastBackupCheckTime)]; set => this[nameof(LastBackupCheckTime)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string NetworkUsername { get => (string)this[nameof(NetworkUsername)]; set => this[nameof(NetworkUsername)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string NetworkPassword { get => (string)this[nameof(NetworkPassword)]; set => this[nameof(NetworkPassword)] = value; }

        [global::System.Configuration.UserScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string NetworkPath { get => (string)this[nameof(NetworkPath)]; set => this[nameof(NetworkPath)] = value; }
    }
}
