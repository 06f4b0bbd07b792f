/*
 * Posts a bucket name and a hardware identifier as JSON to a central license service and turns the
 * reply into result objects. Both calls share one static HttpClient with a 15-second timeout. They
 * also share a base URL that is read once from the SOLDANO_API_URL environment variable and falls
 * back to a built-in default. Verification never throws: every failure becomes IsValid = false
 * with a Reason. The details call logs exceptions and returns null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace SOLDANO;public class LicenseVerificationResult
{
    public bool IsValid { get; set; }
    public string? Owner { get; set; }
    public string? Reason { get; set; }
}

public class LicenseDetailsResult
{
    public bool IsValid { get; set; }
    public string? Owner { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public int DaysRemaining { get; set; }
    public string? StatusText { get; set; }
    public string? Reason { get; set; }
}

public static class LicenseApiClient
{
    // Merkezi Lisans API Adresi (SOLDANO_API_URL ortam değişkeni başka bir adres verebilir)
    public static readonly string BaseApiUrl = Environment.GetEnvironmentVariable("SOLDANO_API_URL") ?? "http://203.0.113.10:5001";

    // Statik HttpClient: Bellek sızıntısını önlemek için.
    private static readonly HttpClient Http = new HttpClient
    {
        Timeout = TimeSpan.FromSeconds(15)
    };

    /// <summary>
    /// Sunucu üzerinden anlık ağ üzerinden lisans geçerlilik durumunu doğrular.
    /// </summary>
    public static async Task<LicenseVerificationResult> VerifyLicenseAsync(string bucketName, string hardwareId)
    {
        try
        {
            var req = new { BucketName = bucketName, HardwareId = hardwareId };
            // PostAsJsonAsync uses the web serializer defaults, so the anonymous object's
            // BucketName and HardwareId go out as camel-cased JSON keys.
            using var response = await Http.PostAsJsonAsync($"{BaseApiUrl}/api/license/verify", req);

            if (response.IsSuccessStatusCode)
            {
                // A success status whose body deserializes to null still yields an invalid result
                // rather than null.
                return await response.Content.ReadFromJsonAsync<LicenseVerificationResult>()
                       ?? new LicenseVerificationResult { IsValid = false, Reason = "Boş yanıt alındı." };
            }

            // A non-success code is reported by its number; for example, a 503 reply gives a
            // reason ending in 503.
            return new LicenseVerificationResult { IsValid = false, Reason = $"Sunucu hatası: {(int)response.StatusCode}" };
        }
        catch (Exception ex)
        {
            return new LicenseVerificationResult { IsValid = false, Reason = "API Bağlantı hatası: " + ex.Message };
        }
    }

    /// <summary>
    /// Sunucudan lisansın tam bitiş tarihi detaylarını çeker.
    /// </summary>
    public static async Task<LicenseDetailsResult?> GetLicenseDetailsAsync(string bucketName, string hardwareId)
    {
        try
        {
            var req = new { BucketName = bucketName, HardwareId = hardwareId };
            using var response = await Http.PostAsJsonAsync($"{BaseApiUrl}/api/license/details", req);

            if (response.IsSuccessStatusCode)
            {
                // A null body is passed on as is. Callers therefore get null for an empty reply,
                // for a non-success status and for a failed request alike, and only exceptions are
                // logged.
                return await response.Content.ReadFromJsonAsync<LicenseDetailsResult>();
            }
        }
        catch (Exception ex)
        {
            Logger.WriteErrorLog("Lisans detay API hatası: " + ex.Message);
        }
        return null;
    }
}
