// Stand-in for the maker's licence and update API server, for runs and tests on this machine.
// It refuses every licence, whatever it is sent, and serves update packages (named like
// 1.2.0.0.zip) from a folder given at start.
// Usage: dotnet run --project stubs/LicenseApiStub -- [prefix, default http://127.0.0.1:5099/] [updates folder]
using System.Net;
using System.Text;
using System.Text.Json;

string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5099/";
if (!prefix.EndsWith("/")) prefix += "/";
string updatesFolder = Path.GetFullPath(args.Length > 1 ? args[1] : "updates");

using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Licence/update API stand-in listening on {prefix} (updates: {updatesFolder})");

while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    HttpListenerRequest request = context.Request;
    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
    string path = request.Url!.AbsolutePath;
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {path} {body}");

    if (request.HttpMethod == "POST" && path == "/api/license/verify")
    {
        await WriteJson(context, new { IsValid = false, Reason = "Lisans bulunamadı veya geçersiz." });
    }
    else if (request.HttpMethod == "POST" && path == "/api/license/details")
    {
        await WriteJson(context, new { IsValid = false, StatusText = "Lisans Yok", Reason = "Lisans bulunamadı veya geçersiz." });
    }
    else if (request.HttpMethod == "GET" && path == "/api/update/check")
    {
        var latest = Directory.Exists(updatesFolder)
            ? Directory.GetFiles(updatesFolder, "*.zip")
                .Select(f => Version.TryParse(Path.GetFileNameWithoutExtension(f), out var v) ? v : null)
                .Where(v => v != null)
                .Max()
            : null;
        if (latest == null)
        {
            context.Response.StatusCode = 404;
            context.Response.Close();
        }
        else
        {
            await WriteJson(context, new { LatestVersion = latest.ToString(), Description = $"Sürüm {latest}", DownloadUrl = $"/api/update/download/{latest}.zip" });
        }
    }
    else if (request.HttpMethod == "GET" && path.StartsWith("/api/update/download/")
             && File.Exists(Path.Combine(updatesFolder, Path.GetFileName(path))))
    {
        byte[] bytes = File.ReadAllBytes(Path.Combine(updatesFolder, Path.GetFileName(path)));
        context.Response.ContentType = "application/zip";
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }
    else
    {
        context.Response.StatusCode = 404;
        context.Response.Close();
    }
}

static async Task WriteJson(HttpListenerContext context, object value)
{
    byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(value);
    context.Response.ContentType = "application/json; charset=utf-8";
    await context.Response.OutputStream.WriteAsync(bytes);
    context.Response.Close();
}
