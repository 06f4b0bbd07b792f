/*
 * Appends timestamped lines, each tagged INFO, ERROR or WARN, to one text file per day under the
 * user's application-data folder.
 */
using System;
using System.IO;

namespace SOLDANO;
public static class Logger
{
    static string logDirectory=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvatro Backup", "Logs");
    private static readonly object _lock = new object();

    public static void WriteLog(string message)
    {
        WriteEntry("INFO", message);
    }

    public static void WriteErrorLog(string errorMessage)
    {
        WriteEntry("ERROR", errorMessage);
    }

    public static void WriteWarningLog(string warningMessage)
    {
        WriteEntry("WARN", warningMessage);
    }

    private static void WriteEntry(string type, string message)
    {
        // Any I/O failure is swallowed, so logging never throws into callers such as the catch
        // blocks in the forms and the API client.
        try
        {
            // The lock serialises writers within this process so that lines from concurrent
            // threads do not interleave. The folder is created on first use.
            lock (_lock)
            {
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }

                // The file name follows the Log_yyyyMMdd.txt pattern, so a new file starts each
                // calendar day.
                string logFilePath = Path.Combine(logDirectory, $"Log_{DateTime.Now:yyyyMMdd}.txt");
                string logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{type}] {message}";

                // append = true
                File.AppendAllText(logFilePath, logMessage + Environment.NewLine);
            }
        }
        catch (Exception)
        {
            // Log kaydı sırasında hata oluşursa sessiz geçilir
        }
    }
}
