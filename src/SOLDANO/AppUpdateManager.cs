using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SOLDANO
{
    public static class AppUpdateManager
    {
        public static Version CurrentVersion => Assembly.GetExecutingAssembly().GetName().Version ?? new Version(1, 0, 0);

        public static async Task CheckForUpdateAsync(bool silentMode = true)
        {
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                string statusUrl = LicenseApiClient.BaseApiUrl + "/api/update/check";
                var resp = await http.GetFromJsonAsync<UpdateCheckResponse>(statusUrl);

                if (resp != null)
                {
                    if (Version.TryParse(resp.LatestVersion, out Version? latest) && latest > CurrentVersion)
                    {
                        var confirm = MessageBox.Show(
                            $"Zenvatro Backup'ın yeni bir sürümü mevcut!\n\n" +
                            $"Mevcut Sürüm: {CurrentVersion}\n" +
                            $"Yeni Sürüm: {resp.LatestVersion}\n\n" +
                            $"Yenilikler:\n{resp.Description}\n\n" +
                            $"Şimdi güncellemek istiyor musunuz?",
                            "Yeni Güncelleme Mevcut",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);

                        if (confirm == DialogResult.Yes)
                        {
                            await DownloadAndApplyUpdate(resp.DownloadUrl);
                        }
                    }
                    else if (!silentMode)
                    {
                        MessageBox.Show("Uygulamanız güncel.", "Güncelleme Kontrolü", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Güncelleme kontrolü sırasında hata: " + ex.Message);
                if (!silentMode)
                {
                    MessageBox.Show("Güncelleme sunucusuna erişilemedi: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        // PowerShell tek tırnaklı metin içinde güvenli kullanım için kaçış
        private static string EscapePsLiteral(string value) => value.Replace("'", "''");

        private static async Task DownloadAndApplyUpdate(string downloadRelativeUrl)
        {
            Form? progressForm = null;
            try
            {
                string tempDir = Path.Combine(Path.GetTempPath(), "BrimevikBackupUpdate");
                if (Directory.Exists(tempDir))
                    Directory.Delete(tempDir, true);

                Directory.CreateDirectory(tempDir);
                string zipPath = Path.Combine(tempDir, "update.zip");
                string appDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                string currentExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName ?? Path.Combine(appDir, "SOLDANO.exe");

                // Progress Form
                progressForm = new Form
                {
                    Text = "Zenvatro Backup Güncelleme",
                    Size = new System.Drawing.Size(420, 140),
                    StartPosition = FormStartPosition.CenterScreen,
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    MaximizeBox = false,
                    MinimizeBox = false,
                    ControlBox = false,
                    TopMost = true
                };
                Label lbl = new Label
                {
                    Text = "Güncelleme paketi indiriliyor, lütfen bekleyin...\nUygulama otomatik olarak yeniden başlatılacaktır.",
                    AutoSize = false,
                    Dock = DockStyle.Fill,
                    TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                    Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular)
                };
                progressForm.Controls.Add(lbl);
                progressForm.Show();
                progressForm.Refresh();

                // İndirme işlemi
                using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
                string fullDownloadUrl = LicenseApiClient.BaseApiUrl + downloadRelativeUrl;
                byte[] fileBytes = await http.GetByteArrayAsync(fullDownloadUrl);
                File.WriteAllBytes(zipPath, fileBytes);

                lbl.Text = "Güncelleme uygulanıyor, uygulama yeniden başlatılıyor...";
                progressForm.Refresh();

                // Ayrı bir PowerShell script üzerinden dosyaları güncelleyip uygulamayı başlat (File locking sorununu önlemek için)
                string updaterScriptPath = Path.Combine(tempDir, "apply_update.ps1");
                string script = $@"
Start-Sleep -Seconds 2

# Varsa kilitli servisi ve arayüzü durdur
Stop-Service RennoLin -Force -ErrorAction SilentlyContinue
Get-Process SOLDANO -ErrorAction SilentlyContinue | Stop-Process -Force -ErrorAction SilentlyContinue

Start-Sleep -Seconds 1

# Dosyaları güncelle
Expand-Archive -Path '{EscapePsLiteral(zipPath)}' -DestinationPath '{EscapePsLiteral(appDir)}' -Force

# Servisi yeniden başlat
Start-Service RennoLin -ErrorAction SilentlyContinue

# Ana uygulamayı başlat
Start-Process '{EscapePsLiteral(currentExePath)}'

Start-Sleep -Seconds 2
Remove-Item '{EscapePsLiteral(tempDir)}' -Recurse -Force -ErrorAction SilentlyContinue
";
                File.WriteAllText(updaterScriptPath, script);

                // PowerShell çalıştırıcı
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = "-NoProfile -ExecutionPolicy Bypass -File \"" + updaterScriptPath + "\"",
                    UseShellExecute = true,
                    Verb = "runas",
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                });

                // Çık
                progressForm.Close();
                Application.Exit();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                progressForm?.Close();
                MessageBox.Show("Güncelleme yüklenirken hata oluştu: " + ex.Message, "Güncelleme Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.WriteErrorLog("Güncelleme indirme/kurma hatası: " + ex.Message);
            }
        }
    }
}
