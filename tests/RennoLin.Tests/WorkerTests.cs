/*
 * Tests the hosted Worker end to end, and separately its day-name matching. Each test instance
 * saves the config file at ConfigManager.ConfigFilePath, and Dispose restores it, or deletes it if
 * none existed, so tests may overwrite it. The schedule test writes a config that is due this very
 * minute and runs the Worker in a generic host. It then checks today's log for exactly one run,
 * refused at the licence check. The day-name test calls the private IsTodayScheduled by
 * reflection.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using RennoLin;
using SOLDANO;
using Xunit;

namespace RennoLin.Tests;

public class WorkerTests : IDisposable
{
    private readonly string? savedConfig;

    /// <summary>
    /// The static constructor sets these before any test builds a Worker, so every engine run in
    /// this class sees them.
    /// </summary>
    static WorkerTests()
    {
        // The licence check goes to this machine only: nothing listens on the API port, so the
        // engine stops at the licence.
        Environment.SetEnvironmentVariable("SOLDANO_API_URL", "http://127.0.0.1:5099");
        Environment.SetEnvironmentVariable("SOLDANO_PING_HOST", "127.0.0.1");
    }

    public WorkerTests()
    {
        savedConfig = File.Exists(ConfigManager.ConfigFilePath) ? File.ReadAllText(ConfigManager.ConfigFilePath) : null;
    }

    public void Dispose()
    {
        if (savedConfig != null) File.WriteAllText(ConfigManager.ConfigFilePath, savedConfig);
        else File.Delete(ConfigManager.ConfigFilePath);
    }

    [Fact]
    public async Task Worker_AtScheduledMinute_RunsEngineOnce_AndLogsResult()
    {
        // The first tick comes 15 s after the start; it must fall in the scheduled minute.
        while (DateTime.Now.Second > 40) await Task.Delay(1000);
        // The second is at most 40 here, so the first tick 15 s later still falls in this minute;
        // for example, a start at 12:30:40 ticks at 12:30:55.
        DateTime now = DateTime.Now;
        var config = new AppConfig();
        config.Schedule.Hour = now.Hour;
        config.Schedule.Minute = now.Minute;
        // DayOfWeek.ToString gives the English name, such as "Wednesday", and the day-name test
        // shows English names are accepted.
        config.Schedule.DaysOfWeek = new List<string> { now.DayOfWeek.ToString() };
        config.Database.SelectedDatabases.Add("DB1");
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigManager.ConfigFilePath)!);
        File.WriteAllText(ConfigManager.ConfigFilePath, JsonConvert.SerializeObject(config));

        string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvatro Backup", "Logs", $"Log_{DateTime.Now:yyyyMMdd}.txt");
        // Only text appended after the current length is read later, so earlier runs on the same
        // day do not count.
        long start = File.Exists(log) ? new FileInfo(log).Length : 0;

        var builder = Host.CreateApplicationBuilder();
        builder.Services.AddHostedService<Worker>();
        using IHost host = builder.Build();
        await host.StartAsync();
        string written = "";
        // This polls at most 80 times at 500 ms, about 40 s, and stops as soon as the result line
        // appears.
        for (int i = 0; i < 80 && !written.Contains("Planlı yedekleme sonucu"); i++)
        {
            await Task.Delay(500);
            written = ReadFrom(log, start);
        }
        await Task.Delay(16000); // one more tick in the same minute starts nothing
        await host.StopAsync();
        written = ReadFrom(log, start);

        Assert.Contains("=== ÜÇKARE BACKUP WINDOWS SERVİSİ BAŞLATILDI ===", written);
        // Single, not Contains, proves the engine ran only once even though a second tick fell in
        // the scheduled minute.
        Assert.Single(written.Split('\n'), l => l.Contains("Planlı yedekleme sonucu: BAŞARISIZ - Lisans doğrulanamadığı için yedekleme işlemi durduruldu."));
        Assert.Contains("=== ÜÇKARE BACKUP WINDOWS SERVİSİ DURDURULDU ===", written);
    }

    [Fact]
    public void DayNames_TurkishWithAndWithoutDiacritics_English_AnyCase()
    {
        // GetUninitializedObject skips the constructor, so the test needs no host or services but
        // relies on IsTodayScheduled using only its arguments.
        var worker = (Worker)RuntimeHelpers.GetUninitializedObject(typeof(Worker));
        MethodInfo isScheduled = typeof(Worker).GetMethod("IsTodayScheduled", BindingFlags.NonPublic | BindingFlags.Instance)!;
        bool Scheduled(DayOfWeek day, params string[] names) => (bool)isScheduled.Invoke(worker, new object[] { day, names.ToList() })!;

        Assert.True(Scheduled(DayOfWeek.Wednesday, "Çarşamba"));
        Assert.True(Scheduled(DayOfWeek.Wednesday, "carsamba"));
        Assert.True(Scheduled(DayOfWeek.Thursday, " PERSEMBE "));
        Assert.True(Scheduled(DayOfWeek.Tuesday, "Salı"));
        Assert.True(Scheduled(DayOfWeek.Sunday, "sunday"));
        // An unknown name earlier in the list does not stop a later name from matching.
        Assert.True(Scheduled(DayOfWeek.Friday, "Funday", "Cuma"));
        Assert.False(Scheduled(DayOfWeek.Friday, "Funday", "Pazartesi"));
        // An empty list schedules no day at all.
        Assert.False(Scheduled(DayOfWeek.Monday));
    }

    private static string ReadFrom(string log, long start)
    {
        if (!File.Exists(log)) return "";
        // FileShare.ReadWrite lets this read go ahead even while the log is open for writing
        // elsewhere.
        using var fs = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        // Seeking to the recorded length skips everything that was in the log before the test
        // started.
        fs.Seek(start, SeekOrigin.Begin);
        return new StreamReader(fs).ReadToEnd();
    }
}
