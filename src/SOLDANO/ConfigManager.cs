using System;
using System.IO;
using Newtonsoft.Json;

namespace SOLDANO
{
    /// <summary>
    /// The one settings file (config.json) that the app writes and the service reads. It lies in
    /// the machine-wide data folder, so both resolve the same path on Windows and on Linux.
    /// </summary>
    public static partial class ConfigManager
    {
        private static readonly string ConfigDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zenvatro Backup");

        public static readonly string ConfigFilePath = Path.Combine(ConfigDirectory, "config.json");

        // Ek klasör listesi, Form1'in yazdığı ve senkronizasyonun okuduğu dosya
        public static readonly string ExtraFoldersFilePath = Path.Combine(ConfigDirectory, "extra_folders.json");

        /// <summary>
        /// A missing or unreadable file gives a new AppConfig; the error is logged, never thrown.
        /// </summary>
        public static AppConfig Load()
        {
            try
            {
                if (File.Exists(ConfigFilePath))
                {
                    string json = File.ReadAllText(ConfigFilePath);
                    return JsonConvert.DeserializeObject<AppConfig>(json) ?? new AppConfig();
                }
                Logger.WriteWarningLog("config.json bulunamadı, varsayılan ayarlar kullanılıyor: " + ConfigFilePath);
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("config.json okunamadı: " + ex.Message);
            }
            return new AppConfig();
        }

        private static void Save(AppConfig config)
        {
            Directory.CreateDirectory(ConfigDirectory);
            File.WriteAllText(ConfigFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
