/*
 * Runs scheduled backups inside a hosted service. The config is loaded at construction and
 * reloaded when a file watcher sees the config file change or appear. Every 15 seconds the loop
 * checks three things: the schedule is enabled, today is a listed day, and the clock matches the
 * configured hour and minute. It then starts BackupEngine.RunBackupAsync on a background task. A
 * per-minute key keeps one minute from starting two backups, and a backup still running blocks a
 * new start.
 */
using SOLDANO;

namespace RennoLin;

public class Worker : BackgroundService
{
    private readonly ILogger<Worker> _logger;
    private AppConfig? _config;
    private FileSystemWatcher? _configWatcher;
    /// <summary>
    /// Key of the last minute that started a backup, in yyyyMMdd_HHmm form; empty never equals a
    /// formatted key, so the first matching minute can fire.
    /// </summary>
    private string _lastExecutedKey = "";
    /// <summary>
    /// Time of the last accepted watcher event; MinValue lets the first event pass the one-second
    /// debounce.
    /// </summary>
    private DateTime _lastConfigReload = DateTime.MinValue;
    private readonly object _configLock = new object();

    /// <summary>
    /// Maps Turkish day names, with or without Turkish letters, and English names to DayOfWeek,
    /// ignoring case; "sali", "Salı" and "Tuesday" all give Tuesday.
    /// </summary>
    private static readonly Dictionary<string, DayOfWeek> DayTranslations = new Dictionary<string, DayOfWeek>(StringComparer.OrdinalIgnoreCase)
    {
        { "Pazar", DayOfWeek.Sunday }, { "Sunday", DayOfWeek.Sunday },
        { "Pazartesi", DayOfWeek.Monday }, { "Monday", DayOfWeek.Monday },
        { "Salı", DayOfWeek.Tuesday }, { "Sali", DayOfWeek.Tuesday }, { "Tuesday", DayOfWeek.Tuesday },
        { "Çarşamba", DayOfWeek.Wednesday }, { "Carsamba", DayOfWeek.Wednesday }, { "Wednesday", DayOfWeek.Wednesday },
        { "Perşembe", DayOfWeek.Thursday }, { "Persembe", DayOfWeek.Thursday }, { "Thursday", DayOfWeek.Thursday },
        { "Cuma", DayOfWeek.Friday }, { "Friday", DayOfWeek.Friday },
        { "Cumartesi", DayOfWeek.Saturday }, { "Saturday", DayOfWeek.Saturday }
    };

    public Worker(ILogger<Worker> logger)
    {
        _logger = logger;
        _config = ConfigManager.Load();
        SetupConfigFileWatcher();
    }

    private void SetupConfigFileWatcher()
    {
        try
        {
            string? directory = Path.GetDirectoryName(ConfigManager.ConfigFilePath);
            // When the config path has no directory part, a fixed fallback directory is watched
            // instead.
            if (directory == null)
            {
                directory = @"C:\ZIRVEYEDEK";
            }

            // FileSystemWatcher rejects a directory that does not exist, so it is created first.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            _configWatcher = new FileSystemWatcher(directory, Path.GetFileName(ConfigManager.ConfigFilePath))
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                EnableRaisingEvents = true
            };

            _configWatcher.Changed += OnConfigFileEvent;
            _configWatcher.Created += OnConfigFileEvent;
        }
        catch (Exception ex)
        {
            // Only logged: the service keeps the config loaded at construction and gets no live
            // reloads.
            Logger.WriteErrorLog("ConfigWatcher başlatılamadı: " + ex.Message);
        }
    }

    private void OnConfigFileEvent(object sender, FileSystemEventArgs e)
    {
        lock (_configLock)
        {
            // A single save can raise several events, so events within 1000 ms of the last
            // accepted one are dropped; events at 0 ms and 300 ms give one reload.
            if ((DateTime.Now - _lastConfigReload).TotalMilliseconds < 1000) return;
            _lastConfigReload = DateTime.Now;
        }

        Task.Run(async () =>
        {
            // Waits so the writer can finish before the read; a failed load keeps the previous
            // _config.
            await Task.Delay(500);
            try
            {
                _config = ConfigManager.Load();
                Logger.WriteLog("Yapılandırma dosyası (config.json) güncellendi. Yeni ayarlar servise yüklendi.");
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Config güncellenirken hata: " + ex.Message);
            }
        });
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        Logger.WriteLog("=== ÜÇKARE BACKUP WINDOWS SERVİSİ BAŞLATILDI ===");
        _logger.LogInformation("RennoLin başlatıldı.");

        using PeriodicTimer timer = new PeriodicTimer(TimeSpan.FromSeconds(15));

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // Throws OperationCanceledException on shutdown, which the catch below turns into
                // leaving the loop.
                await timer.WaitForNextTickAsync(stoppingToken);
                DateTime now = DateTime.Now;
                var activeConfig = _config ?? ConfigManager.Load();

                if (!activeConfig.Schedule.Enabled) continue;

                if (IsTodayScheduled(now.DayOfWeek, activeConfig.Schedule.DaysOfWeek))
                {
                    // Up to four 15-second ticks fall inside the matching minute; the key check
                    // lets only the first one start a backup.
                    if (now.Hour == activeConfig.Schedule.Hour && now.Minute == activeConfig.Schedule.Minute)
                    {
                        string currentKey = $"{now:yyyyMMdd_HHmm}";
                        if (_lastExecutedKey != currentKey)
                        {
                            // While a backup runs, the key is not recorded, so a later tick in the
                            // same minute can still start one.
                            if (!BackupEngine.IsRunning)
                            {
                                _lastExecutedKey = currentKey;
                                Logger.WriteLog($"[Zamanlayıcı Tetiklendi] Planlanan saat geldi: {now:dd.MM.yyyy HH:mm}. Yedekleme motoru başlatılıyor...");
                                _logger.LogInformation("Planlanan yedekleme başlatılıyor: {time}", now);

                                // Not awaited, so the timer keeps ticking during a long backup;
                                // its errors are logged inside the task.
                                _ = Task.Run(async () =>
                                {
                                    try
                                    {
                                        var result = await BackupEngine.RunBackupAsync(activeConfig, null);
                                        Logger.WriteLog("Planlı yedekleme sonucu: " + (result.IsSuccess ? "BAŞARILI" : "BAŞARISIZ") + " - " + result.Message);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteErrorLog("Planlı yedekleme çalıştırma hatası: " + ex.Message);
                                    }
                                }, stoppingToken);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                // Any other error is logged and the loop waits for the next tick.
                Logger.WriteErrorLog("Servis döngü hatası: " + ex.Message);
            }
        }

        Logger.WriteLog("=== ÜÇKARE BACKUP WINDOWS SERVİSİ DURDURULDU ===");
    }

    private bool IsTodayScheduled(DayOfWeek today, List<string> scheduledDays)
    {
        // A null or empty day list means the schedule never fires.
        if (scheduledDays == null || !scheduledDays.Any()) return false;
        foreach (var day in scheduledDays)
        {
            // Surrounding spaces are trimmed, and names not in the table are skipped.
            if (DayTranslations.TryGetValue(day.Trim(), out var parsedDay))
            {
                if (parsedDay == today) return true;
            }
        }
        return false;
    }

    public override void Dispose()
    {
        _configWatcher?.Dispose();
        base.Dispose();
    }
}
