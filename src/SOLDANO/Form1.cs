/*
 * Runs the main window of a scheduled SQL Server backup tool and hands the backup work itself to
 * BackupEngine. The user ticks databases, weekdays, an hour and a minute, and these choices are
 * saved to application settings and mirrored into ConfigManager, which is where the engine reads
 * them. On startup, Form1_Load first offers to resume an unfinished job, then checks the license,
 * restores the saved choices and reports scheduled runs that were missed while the program was
 * closed. A one-minute WinForms timer compares the clock with the schedule and starts
 * RunBackupProcess on a match, and a second timer refreshes the system-drive usage bar. Closing or
 * minimizing only hides the window to a tray icon so the timers keep running; the tray menu's exit
 * or a non-user close ends the program.
 */
using Microsoft.Data.SqlClient;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip; 
using Newtonsoft.Json;
using Ookii.Dialogs.WinForms;
using Minio;
using Microsoft.Win32;
using MyLicenseLib; 
using Minio.DataModel.Args;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SOLDANO
{
    public partial class Form1 : Form
    {
       
        // Zamanlama ve Seçim Değişkenleri
        private System.Windows.Forms.Timer backupTimer;
        
        /// <summary>
        /// Schedule hour and minute read by backupTimer_Tick and CheckMissedBackups. They are set
        /// from the spin boxes in Form1_Load and btnSetBackupSchedule, so they stay 0 until one of
        /// those runs.
        /// </summary>
        private int selectedHour;
        private int selectedMinute;
        /// <summary>
        /// Weekdays on which a scheduled backup fires, translated from the checked day labels
        /// through dayTranslations.
        /// </summary>
        private List<DayOfWeek> selectedDays;
        /// <summary>
        /// Plain database names of the current selection. RunBackupProcess refuses a new job when
        /// this is empty, and ReloadDatabases, SaveUserSettings and Form1_Load each replace the
        /// whole list.
        /// </summary>
        private List<string> selectedDatabases;

        // Tray Icon
        private NotifyIcon trayIcon;
        /// <summary>
        /// Tray context menu; once the window is hidden, the tray icon is the only way to restore
        /// it or to exit.
        /// </summary>
        private ContextMenuStrip trayMenu;

        // Disk Bilgisi Timerı
        private System.Windows.Forms.Timer diskInfoTimer;

        // Arka plan işlemi durumu
        private volatile bool isBackupRunning = false; 
        
        // Toplam Yedek Boyutu
        private long totalBytes;

        /// <summary>
        /// Object storage client built by InitializeMinioClient; it stays null when no access key
        /// is configured.
        /// </summary>
        private IMinioClient minio;

        private List<string> notificationMessages = new List<string>();

        /// <summary>
        /// Maps the weekday labels shown in checkedListBoxDays to DayOfWeek. The keys must match
        /// those labels exactly, because a checked label with no key is silently left out of
        /// selectedDays.
        /// </summary>
        private static readonly Dictionary<string, DayOfWeek> dayTranslations = new Dictionary<string, DayOfWeek>()
        {
            { "Pazar", DayOfWeek.Sunday },
            { "Pazartesi", DayOfWeek.Monday },
            { "Salı", DayOfWeek.Tuesday },
            { "Çarşamba", DayOfWeek.Wednesday },
            { "Perşembe", DayOfWeek.Thursday },
            { "Cuma", DayOfWeek.Friday },
            { "Cumartesi", DayOfWeek.Saturday }
        };

        /// <summary>
        /// Wires up only objects that do not depend on saved settings; loading settings, the
        /// license check and the schedule timer all wait for Form1_Load.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // Lets the form see key presses before the focused control does.
            this.KeyPreview = true; 
            
            // Created here so that Form1_Load and btnSetBackupSchedule can call Clear without null
            // checks.
            selectedDays = new List<DayOfWeek>();
            selectedDatabases = new List<string>();

            // MinIO İstemcisini Başlat
            InitializeMinioClient();

            // Tray Icon Ayarları
            trayMenu = new ContextMenuStrip();
            // Exit goes through ExitMenuItem_Click, which calls Application.Exit. OnFormClosing
            // then sees a non-user close reason and lets the form really close.
            trayMenu.Items.Add("Çıkış", null, ExitMenuItem_Click);
            
            // The icon is visible from startup, not only while the window is hidden.
            trayIcon = new NotifyIcon()
            {
                Icon = SOLDANO.Properties.Resources.logoicon,
                Text = "Zenvatro Backup",
                ContextMenuStrip = trayMenu,
                Visible = true
            };
            
            // A left click restores the hidden window; a right click opens the context menu.
            trayIcon.MouseClick += TrayIcon_MouseClick;

            // Minimizing saves the settings and hides the form to the tray (see Form1_Resize).
            this.Resize += Form1_Resize;

            // Disk Bilgi Timer Ayarları (Sadece UI Disk Bilgisini güncellemek için)
            diskInfoTimer = new System.Windows.Forms.Timer();
            // The WinForms timer ticks on the UI thread, so UpdateDiskUsage can touch controls
            // directly. The first reading comes from Form1_Load, and later readings come once a
            // minute.
            diskInfoTimer.Interval = 60000; // 1 dakika
            diskInfoTimer.Tick += DiskInfoTimer_Tick;
            diskInfoTimer.Start();
        }

        /// <summary>
        /// Reads the persisted job state and, if a job never finished, asks whether to continue it.
        /// Yes starts ResumeBackup without awaiting it, so Form1_Load carries on as soon as the
        /// resumed job reaches its first await. No deletes the saved state, so the question is not
        /// asked again.
        /// </summary>
        private void CheckForResume()
        {
            // A null state means no job was saved.
            var state = BackupStateManager.LoadState();
            if (state != null && !state.IsFinished)
            {
                var result = MessageBox.Show(
                    $"Tamamlanmamış bir yedekleme işlemi bulundu ({state.StartTime}). Kaldığı yerden devam etmek ister misiniz?\n\n" +
                    $"Aşama: {state.CurrentStep}\nTamamlanan Veritabanları: {state.CompletedDatabases.Count}/{state.TargetDatabases.Count}",
                    "Yedekleme Kurtarma",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    // Devam et (UI thread üzerinde, async)
                    _ = ResumeBackup(state);
                }
                else
                {
                    BackupStateManager.ClearState();
                }
            }
        }

        /// <summary>
        /// Uygulama açıldığında kaçırılmış planlı yedekleri kontrol eder
        /// </summary>
        private void CheckMissedBackups()
        {
            try
            {
                // Missed runs are only tracked while email notification is on. Otherwise
                // LastBackupCheckTime is not advanced either, so turning it on later scans back
                // from the older stored time, capped at 30 days below.
                if (!SOLDANO.Properties.Settings.Default.EmailNotificationEnabled)
                    return;

                // Relies on selectedDays, selectedHour and selectedMinute already being restored,
                // which is why Form1_Load calls this method last.
                var lastCheck = SOLDANO.Properties.Settings.Default.LastBackupCheckTime;
                var now = DateTime.Now;

                // İlk çalıştırmada, son kontrolü şimdiye ayarla
                if (lastCheck < new DateTime(2001, 1, 1))
                {
                    // First run: only now is recorded and nothing is reported, so an unset time
                    // such as DateTime's default does not count every scheduled slot since then.
                    SOLDANO.Properties.Settings.Default.LastBackupCheckTime = now;
                    SOLDANO.Properties.Settings.Default.Save();
                    return;
                }

                // En fazla son 30 gün kontrol et (çok eski kayıtlar varsa)
                if (lastCheck < now.AddDays(-30))
                    lastCheck = now.AddDays(-30);

                // Kaçırılan planlı yedekleri kontrol et
                var missedSchedules = new List<DateTime>();

                // Walks minute by minute from just after the last check up to now; at the 30-day
                // cap that is 43,200 steps. Each matching minute counts once; for example, a
                // Monday and Thursday schedule at 02:30 over one full week yields two entries.
                for (var checkTime = lastCheck.AddMinutes(1); checkTime <= now; checkTime = checkTime.AddMinutes(1))
                {
                    if (selectedDays.Contains(checkTime.DayOfWeek) && 
                        checkTime.Hour == selectedHour && 
                        checkTime.Minute == selectedMinute)
                    {
                        missedSchedules.Add(checkTime);
                    }
                }

                // Son kontrol zamanını güncelle
                SOLDANO.Properties.Settings.Default.LastBackupCheckTime = now;
                // Saved before any mail is sent, so a failed notification still does not report
                // the same slots again on the next start.
                SOLDANO.Properties.Settings.Default.Save();

                // Bulunan kaçırılmış yedekler için bildirim gönder
                if (missedSchedules.Count > 0)
                {
                    Logger.WriteWarningLog($"{missedSchedules.Count} adet kaçırılmış planlı yedekleme tespit edildi.");
                    
                    // Sadece son 3 tanesi için bildirim gönder (çok fazla mail atmayı önlemek için)
                    var schedulesToNotify = missedSchedules.Skip(missedSchedules.Count - 3).ToList();

                    // Async olarak kaçırılan yedekleri bildirsin
                    Task.Run(async () =>
                    {
                        // schedulesToNotify holds at most the last three entries. With 5 missed
                        // runs, Skip(2) keeps the 3rd to 5th; with 2 missed runs, Skip(-1) keeps
                        // both, because LINQ Skip treats a negative count like zero.
                        foreach (var schedule in schedulesToNotify)
                        {
                            // Mails go out one at a time, two seconds apart, on a pool thread.
                            // Exceptions thrown in this task are outside the surrounding try, so
                            // its catch does not log them.
                            await EmailService.SendMissedBackupEmailAsync(schedule);
                            await Task.Delay(2000); // Mailler arası gecikme
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // A failure in the scan or in the settings save is only logged, and startup
                // continues.
                Logger.WriteErrorLog($"Kaçırılan yedekleme kontrol hatası: {ex.Message}");
            }
        }


        /// <summary>
        /// Entry point for a job recovered by CheckForResume. It passes the saved state to
        /// RunBackupProcess so the engine continues from it. The finally block re-enables the
        /// button even if the job throws.
        /// </summary>
        private async Task ResumeBackup(BackupState state)
        {
            // Runs on the UI thread; RunBackupProcess sets isBackupRunning itself.
            this.Invoke(new Action(() =>
            {
                btnBackup.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
            }));

            try
            {
                Logger.WriteLog($"Kaldığı yerden devam ettiriliyor: İşlem ID: {state.JobId}, Adım: {state.CurrentStep}");
                
                // RunBackupProcess accepts a resumed state even with no databases selected and
                // skips its server check, because the state already lists its target databases.
                await RunBackupProcess(state);
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Resume işlemi hatası: " + ex.Message);
            }
            finally
            {
                this.Invoke(new Action(() =>
                {
                    // Clears the flag again after RunBackupProcess's own finally has run.
                    isBackupRunning = false;
                    btnBackup.Enabled = true;
                    Cursor.Current = Cursors.Default;
                }));
            }
        }

        // --- LİSANS EKRANI (Ctrl + Shift + L) ---
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+Shift+L opens the license setup dialog. After it closes, the application
            // restarts and this process exits, whatever the dialog returned.
            if (keyData == (Keys.Control | Keys.Shift | Keys.L))
            {
                using (FrmLicenseSetup frm = new FrmLicenseSetup())
                {
                    frm.ShowDialog();
                    // Lisans ekranından dönünce yazılım sorunsuz açılması için mevcut instance'ı güncele
                    Application.Restart();
                    Environment.Exit(0);
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // --- MİNIO BAŞLATMA ---
        private void InitializeMinioClient()
        {
             try
             {
                   // Because the endpoint is fixed in code, only an empty access key leaves the
                   // client null.
                   string endpoint = "s3.storage.example";
                    string accessKey = SOLDANO.Properties.Settings.Default.MinioAccessKey;
                    string secretKey = SOLDANO.Properties.Settings.Default.MinioSecretKey;

                    if (string.IsNullOrEmpty(endpoint) || string.IsNullOrEmpty(accessKey))
                    {
                        minio = null;
                        return;
                    }

                    var client = new MinioClient()
                        .WithEndpoint(endpoint)
                        .WithCredentials(accessKey, secretKey)
                        .WithSSL(true);

                    // Replaces any earlier client; btnSettings_Click calls this method again after
                    // settings change.
                    minio = client.Build();
             }
             catch (Exception ex)
             {
                 // On failure the field keeps whatever client it held before.
                 MessageBox.Show("MinIO İstemcisi başlatılamadı: " + ex.Message);
             }
        }


        // --- DISK BILGI TIMER ---
        private void DiskInfoTimer_Tick(object sender, EventArgs e)
        {
            UpdateDiskUsage();
        }

        private void UpdateDiskUsage()
        {
            // Measures the drive named by the SystemDrive variable, falling back to "/" when the
            // variable is missing.
            var drive = new DriveInfo(Environment.GetEnvironmentVariable("SystemDrive") ?? "/");
            if (drive.IsReady)
            {
                long totalSize = drive.TotalSize;
                long totalFreeSpace = drive.TotalFreeSpace;
                // Used percentage in integer math. For example, 500 GB total with 125 GB free
                // gives (375*100)/500 = 75. Multiplying before dividing keeps the percentage from
                // truncating to 0, and the long type has ample room for that product.
                int usedPercentage = (int)(((totalSize - totalFreeSpace) * 100) / totalSize);

                progressBarDisk.Maximum = 100;
                // Math.Min keeps the value within the bar's maximum of 100.
                progressBarDisk.Value = Math.Min(usedPercentage, 100);
                // GB figures are truncated whole numbers of 1,073,741,824 bytes, so 1.9 GB free
                // shows as 1.
                labelDiskInfo.Text = $"{drive.Name} Boş Alan:({totalFreeSpace / (1024 * 1024 * 1024)} GB (Boş)/ {totalSize / (1024 * 1024 * 1024)} GB(Toplam)";
            }
            else
            {
                labelDiskInfo.Text = "Disk bilgisi alınamıyor.";
            }
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            // Settings are saved before hiding, so the stored schedule matches the controls while
            // the window is out of sight.
            if (this.WindowState == FormWindowState.Minimized)
            {
                SaveUserSettings();
                this.Hide();
            }
        }

        private void TrayIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Show();
                this.WindowState = FormWindowState.Normal;
            }
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            // Hidden first so the icon does not linger in the notification area after the process
            // ends.
            trayIcon.Visible = false;
            Application.Exit();
        }

        // --- VERITABANI YÜKLE ---
        private void ReloadDatabases()
        {
            // Connects to master as a SQL login, using the saved instance, user name and password.
            // Returns quietly when no instance is configured.
            string server = SOLDANO.Properties.Settings.Default.SqlInstance;
            string username = SOLDANO.Properties.Settings.Default.Username;
            string password = SOLDANO.Properties.Settings.Default.Password;

            if (string.IsNullOrEmpty(server)) return;

            using (var conn = new Microsoft.Data.SqlClient.SqlConnection($"Data Source={server};Initial Catalog=master;User ID={username};Password={password};TrustServerCertificate=True"))
            {
                try
                {
                    // The query lists every database except the system ones and zrv_tmp_db, each
                    // with its newest full backup (backupset type 'D') from msdb. Thanks to the
                    // LEFT JOIN, a database that was never backed up still appears, with a NULL
                    // date.
                    conn.Open();
                    // Tüm kullanıcı veritabanlarını (sistem veritabanları hariç) getir.
                    using (var cmd = new Microsoft.Data.SqlClient.SqlCommand(@"
                        SELECT 
                            d.name, 
                            MAX(b.backup_finish_date) as LastBackup
                        FROM sys.databases d
                        LEFT JOIN msdb.dbo.backupset b 
                            ON d.name = b.database_name AND b.type = 'D' 
                        WHERE d.name NOT IN ('master', 'model', 'msdb', 'tempdb', 'zrv_tmp_db')
                        GROUP BY d.name
                        ORDER BY d.name", conn))
                    {
                        // The selection to restore is captured here, before Items.Clear below
                        // wipes the checks.
                        using (var reader = cmd.ExecuteReader())
                        {
                            // Önce mevcut SEÇİLİ olanları bir Hash'e al.
                            HashSet<string> currentSelection = new HashSet<string>();
                            
                            // Önce ekranda seçili olanlara bak
                            if (checkedListBoxDatabases.Items.Count > 0)
                            {
                                foreach (var item in checkedListBoxDatabases.CheckedItems)
                                {
                                    // Selection taken from the screen, with the last-backup suffix
                                    // stripped.
                                    currentSelection.Add(GetCleanDbName(item.ToString()));
                                }
                            }
                            else 
                            {
                                // Eğer ekran boşsa, yüklenen ayarlardan al (Program ilk açıldığında)
                                string saved = SOLDANO.Properties.Settings.Default.SelectedDatabases;
                                if (!string.IsNullOrEmpty(saved))
                                {
                                    // When the list is empty (first load), the saved comma list is
                                    // used instead; for example, "SALES_2024, HR" gives SALES_2024
                                    // and HR after Trim.
                                    foreach(var s in saved.Split(','))
                                    {
                                        currentSelection.Add(s.Trim());
                                    }
                                }
                            }


                            checkedListBoxDatabases.Items.Clear();
                            
                            // Varolan veritabanlarını (zrv_tmp_db hariç) ayarlara kaydet
                            List<string> currentAllDatabases = new List<string>();

                            while (reader.Read())
                            {
                                // A null name becomes an empty string.
                                string dbName = reader["name"]?.ToString() ?? "";
                                // Tarih formatı
                                string lastBackupDate = (reader["LastBackup"] != DBNull.Value)
                                    ? Convert.ToDateTime(reader["LastBackup"]).ToString("yyyy-MM-dd HH:mm")
                                    : "Yedek Yok";

                                // Display text is the name, three spaces, then a bracketed
                                // last-backup date. GetCleanDbName depends on that exact separator
                                // to recover the name.
                                string displayItem = $"{dbName}" + $"   [Son: {lastBackupDate}]";
                                
                                checkedListBoxDatabases.Items.Add(displayItem);
                                currentAllDatabases.Add(dbName);

                                // Hafızadaki listeye göre bunu işaretle
                                if (currentSelection.Contains(dbName))
                                {
                                    // Checks the item just added, which is always the last index.
                                    checkedListBoxDatabases.SetItemChecked(checkedListBoxDatabases.Items.Count - 1, true);
                                }
                            }

                            // Gözat sekmesinde kullanmak üzere, tüm veritabanlarını canlı ayarlara kaydet
                            SOLDANO.Properties.Settings.Default.SavedDatabaseList = string.Join(",", currentAllDatabases);
                            // Saves every listed name, checked or not, in SavedDatabaseList.
                            SOLDANO.Properties.Settings.Default.Save();

                            // İşaretli olanları güncelle
                            List<string> finalSelection = new List<string>();
                            foreach (var checkedItem in checkedListBoxDatabases.CheckedItems)
                            {
                                finalSelection.Add(GetCleanDbName(checkedItem.ToString()));
                            }
                            // selectedDatabases now matches the checks, which drops saved names
                            // that are no longer on the server.
                            selectedDatabases = finalSelection;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Connection and query errors are only logged. An error after Items.Clear can
                    // leave the list partly filled.
                    Logger.WriteErrorLog("Database Load Error: " + ex.Message); 
                    // Hata mesajı gösterilmez, sadece loglanır
                }
            }
        }

        private void btnLoadDatabases_Click(object sender, EventArgs e)
        {
            try
            {
                // This try only catches exceptions from outside ReloadDatabases' own catch, such
                // as the settings reads before the connection opens.
                ReloadDatabases();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hata: " + ex.Message);
            }
        }

        private void AddFileToZip(Ionic.Zip.ZipFile zip, string filePath, string entryName)
        {
        }

        private void AddFileToZipSafe(string zipPath, string filePath, string entryName)
        {
            // Delegates to BackupEngine, adding the configured zip password.
            BackupEngine.AddFileToZipSafe(zipPath, filePath, entryName,
                SOLDANO.Properties.Settings.Default.ZipPassword);
        }

        /// <summary>
        /// async void handler; backupTimer_Tick also calls it directly for scheduled runs.
        /// </summary>
        private async void btnBackup_Click(object sender, EventArgs e)
        {
            await RunBackupProcess(null);
        }

        /// <summary>
        /// Shared path for manual, scheduled and resumed backups. A null existingState means a new
        /// job, which needs a selection and a server and saves the controls to settings first. The
        /// engine reads its configuration through ConfigManager.Load, so that save
        /// (SaveUserSettings also syncs ConfigManager) is what carries the on-screen choices into
        /// the job.
        /// </summary>
        private async Task RunBackupProcess(BackupState existingState)
        {
            // Blocks a second run started from this form; the flag is volatile so other threads
            // can read it.
            if (isBackupRunning)
            {
                MessageBox.Show("Zaten bir yedekleme işlemi devam ediyor.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (selectedDatabases == null || selectedDatabases.Count == 0)
            {
                // A resumed job may go ahead with an empty selection.
                if (existingState == null)
                {
                    MessageBox.Show("Yedeklenecek veritabanı seçmediniz.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            if (existingState == null && string.IsNullOrEmpty(SOLDANO.Properties.Settings.Default.SqlInstance))
            {
                MessageBox.Show("Sunucu seçmediniz.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Set before the first await, so a timer tick or a click during the job hits the guard
            // above.
            isBackupRunning = true;
            btnBackup.Enabled = false;
            btnLoadDatabases.Enabled = false;
            Cursor previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // Progress may be raised off the UI thread, so the label is set through BeginInvoke.
            // The handle check and the empty catch keep a closing form from throwing here.
            Action<string> onProgress = (msg) =>
            {
                try
                {
                    if (this.IsHandleCreated)
                        this.BeginInvoke(new Action(() => { lblProgress.Text = msg; }));
                }
                catch { }
            };
            // OnProgress is static. The handler is added per run and removed in finally; without
            // the removal, handlers from earlier runs would keep firing.
            BackupEngine.OnProgress += onProgress;

            try
            {
                // A resumed job starts before Form1_Load has filled the controls, so only a new
                // job saves them.
                if (existingState == null)
                    SaveUserSettings(); // UI → Settings kaydet

                // Engine'i çağır — tüm iş mantığı orada
                var result = await BackupEngine.RunBackupAsync(ConfigManager.Load(), existingState);

                // UI güncellemesi (main thread)
                if (this.IsHandleCreated)
                {
                    // After the engine returns, the database list is reloaded so the last-backup
                    // dates shown are current.
                    this.Invoke(new Action(() =>
                    {
                        this.Activate(); // Öne getir
                        ReloadDatabases();

                        if (result.IsSuccess)
                        {
                            trayIcon.ShowBalloonTip(3000, "ZENVATRO BACKUP", "Yedekleme başarıyla tamamlandı.", ToolTipIcon.Info);
                            // The success dialog closes itself after 30 seconds, so an unattended
                            // scheduled run does not leave a modal window waiting.
                            ShowAutoClosingMessageBox(result.Message, "İşlem Tamam", 30000);
                        }
                        else
                        {
                            trayIcon.ShowBalloonTip(3000, "ZENVATRO BACKUP", result.Message, ToolTipIcon.Warning);
                            // Failures reported by the engine's result come here; thrown
                            // exceptions go to the catch below.
                            MessageBox.Show(this, result.Message, "Yedekleme Uyarısı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged and shown in a dialog.
                Logger.WriteErrorLog($"RunBackupProcess hatası: {ex.Message}");
                if (this.IsHandleCreated)
                    this.Invoke(new Action(() => 
                        MessageBox.Show(this, $"Beklenmeyen hata: {ex.Message}", "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }
            finally
            {
                // Runs on every exit path, restoring the handler list, the flag, the buttons and
                // the cursor. The label shows the finished text even after a failure.
                BackupEngine.OnProgress -= onProgress;
                isBackupRunning = false;
                btnBackup.Enabled = true;
                btnLoadDatabases.Enabled = true;
                Cursor.Current = previousCursor;
                lblProgress.Text = "Tamamlandı";
            }
        }

        /// <summary>
        /// Modal message window that closes itself after timeout milliseconds unless the user
        /// presses OK first.
        /// </summary>
        private void ShowAutoClosingMessageBox(string text, string caption, int timeout)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = timeout;
            
            Form msgForm = new Form();
            msgForm.Text = caption;
            msgForm.StartPosition = FormStartPosition.CenterScreen;
            msgForm.Size = new System.Drawing.Size(400, 200);
            msgForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            msgForm.MaximizeBox = false;
            msgForm.MinimizeBox = false;

            Label lbl = new Label();
            lbl.Text = text;
            lbl.AutoSize = false;
            lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbl.Dock = DockStyle.Top;
            lbl.Height = 100;
            lbl.Font = new System.Drawing.Font("Segoe UI", 10f);

            Button btnOk = new Button();
            btnOk.Text = "Tamam";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Dock = DockStyle.Bottom;
            btnOk.Height = 40;

            msgForm.Controls.Add(lbl);
            msgForm.Controls.Add(btnOk);
            msgForm.AcceptButton = btnOk;

            // Closing from the Tick ends ShowDialog just as the button would.
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                if (msgForm.Visible) msgForm.Close();
            };
            timer.Start();

            // Stops the timer when the user closes the window first, so it cannot fire for a
            // closed form.
            msgForm.FormClosed += (s, e) => { timer.Stop(); };

            msgForm.ShowDialog(this);
            // A form shown with ShowDialog is not disposed when it closes, so the form and the
            // timer are disposed here.
            timer.Dispose();
            msgForm.Dispose();
        }

        /// <summary>
        /// Ticks about once a minute. Starts a backup when today is in selectedDays and the clock
        /// shows selectedHour:selectedMinute; for example, Monday at 2 and 30 fires on a Monday
        /// tick between 02:30:00 and 02:30:59.
        /// </summary>
        private void backupTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            
            foreach (var day in selectedDays)
            {
                if (now.DayOfWeek == day &&
                    now.Hour == selectedHour &&
                    now.Minute == selectedMinute)
                {
                    // Kritik Eşleşme: Arka Plan Servisi veya için başka bir GUI zaten bu an yedek çalıştırıyor olabilir mi?
                    if (BackupEngine.IsRunning)
                    {
                         // Servis veya zaman aşımıyla yedek Engine üzerinde işlemde. Loga geç, GUI'da tekrar tetikleme.
                         Logger.WriteLog("backupTimer: Zaten devam eden bir yedekleme var (Servis veya GUI). Atlandı.");
                         return;
                    }

                    // Same path as a click, with a null state; RunBackupProcess's own guard still
                    // blocks a run already in progress in this form.
                    btnBackup_Click(sender, e);
                    break; // Bir kez tetikledikten sonra döngüyü bırak
                }
            }
        }

        /// <summary>
        /// Zamanlama butonu: Sadece schedule kaydet — hiç veritabanı sorgusu yapma!
        /// </summary>
        private void btnSetBackupSchedule_Click(object sender, EventArgs e)
        {
            // Saat/dakika
            selectedHour = (int)numericUpDownHour.Value;
            // Spin box ranges (0–23, 0–59) keep both values valid.
            selectedMinute = (int)numericUpDownMinute.Value;

            // Onaylanmış günler
            selectedDays.Clear();
            // Iterates a copied array and reads each check state by index.
            foreach (var item in checkedListBoxDays.Items.Cast<object>().ToArray())
            {
                int idx = checkedListBoxDays.Items.IndexOf(item);
                if (checkedListBoxDays.GetItemChecked(idx))
                {
                    if (dayTranslations.ContainsKey(item.ToString()))
                        selectedDays.Add(dayTranslations[item.ToString()]);
                }
            }

            // Seçili veritabanlarını CheckedListBox'tan al (veritabanı sorgusu YAPILMIYOR)
            selectedDatabases.Clear();
            // These entries still carry the last-backup suffix; SaveUserSettings, called next,
            // replaces selectedDatabases with clean names.
            foreach (var item in checkedListBoxDatabases.Items.Cast<object>().ToArray())
            {
                int idx = checkedListBoxDatabases.Items.IndexOf(item);
                if (checkedListBoxDatabases.GetItemChecked(idx))
                    selectedDatabases.Add(item.ToString());
            }

            // Ayarları kaydet ve timer'ı başlat
            SaveUserSettings();
            // Calling Start on a timer that is already running is harmless.
            StartBackupTimer();

            MessageBox.Show(
                "Yedekleme programı başarıyla ayarlandı!",
                "Başarı", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Creates the schedule timer only once; later calls just start it, so the Tick handler is
        /// never attached twice.
        /// </summary>
        private void StartBackupTimer()
        {
            if (backupTimer == null)
            {
                backupTimer = new System.Windows.Forms.Timer();
                backupTimer.Interval = 60000;
                backupTimer.Tick += backupTimer_Tick;
            }
            backupTimer.Start();
        }

        // --- EK KLASÖR KAYDETME ---
        private readonly string extraFolderFile = ConfigManager.ExtraFoldersFilePath;
        /// <summary>
        /// Extra folder paths edited through Form5 and persisted as a JSON array at ConfigManager's
        /// path.
        /// </summary>
        private List<string> extraFolders = new List<string>();
        /// <summary>
        /// Writes the list as indented JSON, creating the parent directory first. Errors are shown
        /// in a dialog, not thrown.
        /// </summary>
        private void SaveExtraFolders()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(extraFolderFile));
                File.WriteAllText(extraFolderFile, JsonConvert.SerializeObject(extraFolders, Formatting.Indented));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ek klasörler kaydedilemedi: " + ex.Message);
            }
        }

        /// <summary>
        /// A missing file, an unreadable file, bad JSON or a null result all leave an empty list
        /// rather than failing startup.
        /// </summary>
        private void LoadExtraFolders()
        {
            try
            {
                if (!File.Exists(extraFolderFile))
                {
                    extraFolders = new List<string>();
                    return;
                }
                string json = File.ReadAllText(extraFolderFile);
                extraFolders = JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
            }
            catch
            {
                extraFolders = new List<string>();
            }
        }
        /// <summary>
        /// Enables or disables buttons, checked lists, spin boxes and text boxes, but
        /// btnLicenseInfo always stays usable. Only direct children are walked, which reaches every
        /// control here because the designer adds each one to the form itself.
        /// </summary>
        private void SetControlsEnabled(bool status)
        {
            foreach (Control c in this.Controls)
            {
                if (c is Button || c is CheckedListBox || c is NumericUpDown || c is TextBox)
                {
                    if (c.Name != "btnLicenseInfo") // Lisans Bilgilerim
                        c.Enabled = status;
                }
            }
        }

        /// <summary>
        /// Startup order is: resume offer, extra folders, license, saved settings, schedule timer,
        /// disk reading, then the missed-run scan. Because the method is async void, the window is
        /// already live while its awaits are pending.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            // Runs before any control is filled; a job resumed here does not save the controls to
            // settings.
            CheckForResume();
            LoadExtraFolders();

            // --- LİSANS KONTROLÜ ---
            if (string.IsNullOrWhiteSpace(HardwareInfo.GetHardDriveSerialNumber()))
            {
                // A missing hardware ID only produces a warning; the license check still runs.
                MessageBox.Show("Donanım kimliği alınamadı.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            bool licenseValid = await ProcessLicenseCheck();

            // An invalid license disables the controls, but the settings loading below still runs.
            if (!licenseValid)
            {
                // Lisans geçersiz
                SetControlsEnabled(false);
                this.Text += " - (LİSANS DOĞRULANAMADI)";
                MessageBox.Show("Geçerli bir lisans bulunamadı!", "Lisans Uyarısı", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Lisans Geçerli
                SetControlsEnabled(true);
                // The update check is started and not awaited.
                await LoadLicenseDetails();

                // Arka planda update kontrol
                _ = Task.Run(() => AppUpdateManager.CheckForUpdateAsync(true));
            }
            // -----------------------

            // Kayıtlı ayarları yükle
            txtBackupFolder.Text = SOLDANO.Properties.Settings.Default.BackupDirectory;

            // Saat ve dakika
            if (SOLDANO.Properties.Settings.Default.BackupHour >= numericUpDownHour.Minimum &&
                SOLDANO.Properties.Settings.Default.BackupHour <= numericUpDownHour.Maximum)
            {
                // The range checks avoid the ArgumentOutOfRangeException that NumericUpDown.Value
                // throws outside Minimum..Maximum. An out-of-range setting leaves both the control
                // and selectedHour at their defaults.
                numericUpDownHour.Value = SOLDANO.Properties.Settings.Default.BackupHour;
                selectedHour = (int)numericUpDownHour.Value;
            }

            if (SOLDANO.Properties.Settings.Default.BackupMinute >= numericUpDownMinute.Minimum &&
                SOLDANO.Properties.Settings.Default.BackupMinute <= numericUpDownMinute.Maximum)
            {
                numericUpDownMinute.Value = SOLDANO.Properties.Settings.Default.BackupMinute;
                selectedMinute = (int)numericUpDownMinute.Value;
            }

            // Sunucu seçiliyse veritabanlarını gecikmeli olarak yenile
             if (!string.IsNullOrEmpty(SOLDANO.Properties.Settings.Default.SqlInstance))
             {
                 // Waits half a second on a pool thread, then returns to the UI thread with
                 // BeginInvoke, because ReloadDatabases touches controls.
                 Task.Run(() =>
                 {
                     System.Threading.Thread.Sleep(500); // Bağlanma için min gecikme
                     if (this.IsHandleCreated)
                     {
                         this.BeginInvoke(new Action(() =>
                         {
                             ReloadDatabases();
                         }));
                     }
                 });
             }

            // Seçilen günler
            if (!string.IsNullOrEmpty(SOLDANO.Properties.Settings.Default.SelectedDays))
            {
                // Saved days are the comma-joined labels written by SaveUserSettings.
                var selectedDaysArray = SOLDANO.Properties.Settings.Default.SelectedDays.Split(',');
                foreach (var item in checkedListBoxDays.Items.Cast<object>().ToArray())
                {
                    if (selectedDaysArray.Contains(item.ToString()))
                    {
                        checkedListBoxDays.SetItemChecked(checkedListBoxDays.Items.IndexOf(item), true);
                    }
                }
            }

            // Seçilen günleri selectedDays listesine aktar
            selectedDays.Clear();
            // İşaretli günleri index bazlı GetItemChecked ile al
            foreach (var item in checkedListBoxDays.Items.Cast<object>().ToArray())
            {
                // selectedDays is rebuilt from the checks rather than from the string, so saved
                // labels that match no list item are ignored.
                if (checkedListBoxDays.GetItemChecked(checkedListBoxDays.Items.IndexOf(item)))
                {
                    if (dayTranslations.ContainsKey(item.ToString()))
                        selectedDays.Add(dayTranslations[item.ToString()]);
                }
            }

            // Seçilen veritabanlarını kayıtlı ayarlardan al
            // The list box is still empty here (the delayed reload above fills it later), so the
            // saved selection is taken.
            selectedDatabases = ConfigManager.SplitList(SOLDANO.Properties.Settings.Default.SelectedDatabases);

            // Kayıtlı gün ve veritabanı varsa timer'ı başlat
            if (selectedDays.Count > 0 && selectedDatabases.Count > 0)
            {
                // The timer starts only with at least one day and one database; otherwise the
                // schedule stays off until btnSetBackupSchedule.
                StartBackupTimer();
            }

            // First disk reading; the timer refreshes it afterwards.
            UpdateDiskUsage();
            
            // Kaçırılan yedekleri kontrol et ve bildir
            CheckMissedBackups();
        }

        /// <summary>
        /// When the user closes the window, it is hidden to the tray instead of closed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // X'e basınca tepsiye alsın, yedeklemeyi arkada tutsun
            if (e.CloseReason == CloseReason.UserClosing)
            {
                SaveUserSettings(); // Çıkarken son ayarları kaydet
                // Cancelling keeps the form alive, so both timers continue.
                e.Cancel = true;
                this.Hide(); // Tepsiye al, yedeklemeyi arkada tut
            }
            else
            {
                  // Uygulama kapatılıyorsa:
                  trayIcon.Visible = false;
                  // Other reasons, such as Application.Exit from the tray menu or a Windows
                  // shutdown, close the form normally.
                  base.OnFormClosing(e);
            }
        }

        /// <summary>
        /// Strips the display suffix; for example, "SALES_2024   [Son: Yedek Yok]" becomes
        /// "SALES_2024". Text without the separator, or text starting with it (index 0), comes back
        /// unchanged, and null or empty input gives "".
        /// </summary>
        private string GetCleanDbName(string itemText)
        {
            if (string.IsNullOrEmpty(itemText)) return "";
            var idx = itemText.IndexOf("   [");
            if (idx > 0) return itemText.Substring(0, idx);
            return itemText;
        }
        /// <summary>
        /// Writes the hour, minute, folder, checked day labels and clean checked database names to
        /// settings, then mirrors them into ConfigManager, which the engine reads. Errors from that
        /// sync are swallowed.
        /// </summary>
        private void SaveUserSettings()
        {
            SOLDANO.Properties.Settings.Default.BackupHour = (int)numericUpDownHour.Value;
            SOLDANO.Properties.Settings.Default.BackupMinute = (int)numericUpDownMinute.Value;
            SOLDANO.Properties.Settings.Default.BackupDirectory = txtBackupFolder.Text;

            List<string> checkedDays = new List<string>();
            foreach (var item in checkedListBoxDays.CheckedItems)
            {
                checkedDays.Add(item.ToString());
            }
            SOLDANO.Properties.Settings.Default.SelectedDays = string.Join(",", checkedDays);

            List<string> checkedDatabases = new List<string>();
            foreach (var item in checkedListBoxDatabases.Items.Cast<object>())
            {
                if (checkedListBoxDatabases.GetItemChecked(checkedListBoxDatabases.Items.IndexOf(item)))
                {
                    // ÖNEMLİ: Kaydederken temiz isim kaydet
                    checkedDatabases.Add(GetCleanDbName(item.ToString()));
                }
            }
            SOLDANO.Properties.Settings.Default.SelectedDatabases = string.Join(",", checkedDatabases);

            SOLDANO.Properties.Settings.Default.Save();
            // Keeps the in-memory selection equal to what was just saved.
            selectedDatabases = checkedDatabases;

            // Ana ConfigManager ile ayarları senkronize et
            try
            {
                ConfigManager.SyncFromSettings();
            }
            catch { }
        }


        private void labelDiskInfo_Click(object sender, EventArgs e)
        {

        }

        private void progressBarDisk_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // Opens a fixed web address in the default browser; UseShellExecute makes the shell
            // pick the handler for the address.
            Process.Start(new ProcessStartInfo("https://www.vendor.example/") { UseShellExecute = true });

        }

        private void btnSelectAllDatabases_Click(object sender, EventArgs e)
        {
                // Checks every listed database.
                for (int i = 0; i < checkedListBoxDatabases.Items.Count; i++)
                {
                    checkedListBoxDatabases.SetItemChecked(i, true);
                }
        }

        private void btnDeselectAllDatabases_Click(object sender, EventArgs e)
        {
                // Clears every check.
                for (int i = 0; i < checkedListBoxDatabases.Items.Count; i++)
                {
                    checkedListBoxDatabases.SetItemChecked(i, false);
                }
        }

        private void btnToggleSelection_Click(object sender, EventArgs e)
        {
                for (int i = 0; i < checkedListBoxDatabases.Items.Count; i++)
                {
                    // Inverts each item's check state one by one.
                    bool isChecked = checkedListBoxDatabases.GetItemChecked(i);
                    checkedListBoxDatabases.SetItemChecked(i, !isChecked); // ✅ Toggle işlemi
                }
        }

        private void label1_Click(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Gate for the restore screen. An empty entry or Cancel stops early. A match with the
        /// stored Password setting opens Form2 modally with the saved server credentials while the
        /// main window is hidden.
        /// </summary>
        private void btnRestoreScreen_Click(object sender, EventArgs e)
        {
            // 1) Şifre sor
            string input = ShowMaskedInputDialog("Lütfen yetki şifrenizi girin:", "Geri Yükleme Şifre Doğrulama");

            // 2) Kullanıcı Cancel veya boş bıraktıysa çık
            if (string.IsNullOrEmpty(input))
                return;

            // 3) Ayarlardaki şifre; tanımlı değilse geri yükleme ekranı açılmaz
            string correctPassword = SOLDANO.Properties.Settings.Default.Password;
            // An unset stored password blocks the restore screen; an empty entry has already
            // returned above.
            if (string.IsNullOrEmpty(correctPassword))
            {
                MessageBox.Show("Geri yükleme için önce Ayarlar'dan bir şifre tanımlayın.", "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 4) Kontrol
            if (input == correctPassword)
            {
                string server = SOLDANO.Properties.Settings.Default.SqlInstance;
                string username = SOLDANO.Properties.Settings.Default.Username;
                string password = SOLDANO.Properties.Settings.Default.Password;

                // The finally block shows the main window again even if Form2 throws.
                this.Hide();
                try
                {
                    using (Form2 geriDonmeForm = new Form2(server, username, password))
                    {
                        geriDonmeForm.ShowDialog();
                    }
                }
                finally
                {
                    this.Show();
                }
            }
            else
            {
                MessageBox.Show("Yanlış şifre! Tekrar deneyin.",
                                "Hata",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the typed text on OK, and "" on Cancel or close, so callers cannot tell an empty
        /// entry from a cancel.
        /// </summary>
        private static string ShowMaskedInputDialog(string prompt, string title)
        {
            using (Form promptForm = new Form())
            {
                promptForm.Width = 360;
                promptForm.Height = 160;
                promptForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                promptForm.Text = title;
                promptForm.StartPosition = FormStartPosition.CenterScreen;
                promptForm.MinimizeBox = false;
                promptForm.MaximizeBox = false;

                Label lbl = new Label() { Left = 20, Top = 15, Text = prompt, AutoSize = true };
                TextBox txt = new TextBox() { Left = 20, Top = 40, Width = 300, UseSystemPasswordChar = true };

                Button okButton = new Button() { Text = "Tamam", Left = 135, Width = 85, Top = 75, DialogResult = DialogResult.OK };
                Button cancelButton = new Button() { Text = "İptal", Left = 235, Width = 85, Top = 75, DialogResult = DialogResult.Cancel };

                // The buttons' DialogResult already ends the modal loop; Close here ends it the
                // same way.
                okButton.Click += (s, ev) => { promptForm.Close(); };
                cancelButton.Click += (s, ev) => { promptForm.Close(); };

                promptForm.Controls.Add(lbl);
                promptForm.Controls.Add(txt);
                promptForm.Controls.Add(okButton);
                promptForm.Controls.Add(cancelButton);

                // Enter acts as OK and Esc as Cancel.
                promptForm.AcceptButton = okButton;
                promptForm.CancelButton = cancelButton;

                return promptForm.ShowDialog() == DialogResult.OK ? txt.Text : "";
            }
        }

        private void btnSelectBackupFolder_Click(object sender, EventArgs e)
        {
            // Folder picker that opens at the folder currently shown.
            var dialog = new VistaFolderBrowserDialog();
            dialog.Description = "Yedekleme klasörünü seçin";
            dialog.SelectedPath = BackupDirectory; // kaydedilen klasörü göster

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Kullanıcıdan seçilen klasörün sonunda ters bölü olmasını sağla
                BackupDirectory = dialog.SelectedPath;
                // Adds a trailing backslash; for example, D:\Yedek becomes D:\Yedek\.
                if (!BackupDirectory.EndsWith(@"\"))
                    BackupDirectory += @"\";

                // Ana paneldeki txtBackupFolder.Text de güncellenir
                txtBackupFolder.Text = BackupDirectory;

                // Ayarları kaydet
                SOLDANO.Properties.Settings.Default.BackupDirectory = BackupDirectory;
                SOLDANO.Properties.Settings.Default.Save();

                // Ana ConfigManager ile ayarları senkronize et
                try
                {
                    // Mirrors the new folder into ConfigManager; sync errors are swallowed.
                    ConfigManager.SyncFromSettings();
                }
                catch { }
            }
        }

        /// <summary>
        /// Backup directory property - txtBackupFolder'dan oku/yaz
        /// </summary>
        private string BackupDirectory
        {
            get 
            { 
                // An empty or missing text box falls back to a default folder, and the result
                // always ends in a backslash.
                string currentValue = txtBackupFolder?.Text;
                
                // Eğer txtBackupFolder boşsa veya null ise, default bir değer döndür
                if (string.IsNullOrWhiteSpace(currentValue))
                    currentValue = @"C:\ZIRVEYEDEK\YEDEKLER\";
                
                // Sonunda \ olmalı
                if (!currentValue.EndsWith(@"\"))
                    currentValue += @"\";
                    
                return currentValue;
            }
            set 
            { 
                // Same normalisation as the getter. The text box update goes through Invoke when
                // called off the UI thread and is skipped before the handle exists; the setting is
                // always saved.
                string val = value ?? "";
                
                if (string.IsNullOrWhiteSpace(val))
                    val = @"C:\ZIRVEYEDEK\YEDEKLER\";
                
                if (!val.EndsWith(@"\"))
                    val += @"\";
                 
                // UI thread safety
                if (this.IsHandleCreated && txtBackupFolder != null)
                {
                    if (txtBackupFolder.InvokeRequired)
                    {
                        txtBackupFolder.Invoke(new Action(() => { txtBackupFolder.Text = val; }));
                    }
                    else
                    {
                        txtBackupFolder.Text = val;
                    }
                }
                SOLDANO.Properties.Settings.Default.BackupDirectory = val;
                SOLDANO.Properties.Settings.Default.Save();
            }
        }

        private string BucketName
        {
            // Read fresh from settings on each access.
            get { return SOLDANO.Properties.Settings.Default.MinioBucketName; }
        }

        /// <summary>
        /// Groups listed databases by name prefix and checks the groups chosen in
        /// FormGroupSelector. Names with three or more underscore parts drop the last part
        /// ("SALES_CO_2024" gives "SALES_CO"); names with one or two parts use the first part
        /// ("SALES_2024" gives "SALES", "HR" gives "HR").
        /// </summary>
        private void btnGroupSelect_Click(object sender, EventArgs e)
        {
            // Mevcut listbox'taki firma isimlerini grupla
            var grouped = new Dictionary<string, List<int>>();
            for (int i = 0; i < checkedListBoxDatabases.Items.Count; i++)
            {
                string dbItem = GetCleanDbName(checkedListBoxDatabases.Items[i].ToString());
                // Son underscore öncesini firma adı kabul et
                var parts = dbItem.Split('_');
                string group = parts.Length > 2
                    ? string.Join("_", parts.Take(parts.Length - 1))
                    : parts[0];
                if (!grouped.ContainsKey(group))
                    grouped[group] = new List<int>();
                grouped[group].Add(i);
            }

            using (FormGroupSelector selector = new FormGroupSelector(grouped.Keys.ToList()))
            {
                if (selector.ShowDialog() != DialogResult.OK) return;

                // When set, each matched item also has to pass the year filter below.
                bool isLast2 = selector.Last2YearsOnly;
                int currentYear = DateTime.Now.Year;
                
                foreach (var grp in selector.SelectedGroups)
                {
                    if (grouped.TryGetValue(grp, out List<int> matchIndices))
                    {
                        foreach (int idx in matchIndices)
                        {
                            // "Son 2 Yıl" filtresi açıksa sadece GENEL ve son iki yıla (YYYY veya YYYYT) ait olanlar işaretlenir
                            if (isLast2)
                            {
                                // With the filter on, an item is checked when its last part is
                                // GENEL, or a number (optionally followed by T) that is no older
                                // than last year. In year N, "X_N" and "X_(N-1)T" are checked,
                                // while "X_(N-2)" and "X_ARCHIVE" are skipped. For a one-part name
                                // the whole name is the last part, so it is skipped unless it
                                // parses as a recent year.
                                var parts = GetCleanDbName(checkedListBoxDatabases.Items[idx].ToString()).Split('_');
                                string lastPart = parts.Last();
                                
                                if (!lastPart.Equals("GENEL", StringComparison.OrdinalIgnoreCase))
                                {
                                    bool isYear = false;
                                    int year = 0;
                                    
                                    if (lastPart.EndsWith("T", StringComparison.OrdinalIgnoreCase))
                                    {
                                        isYear = int.TryParse(lastPart.Substring(0, lastPart.Length - 1), out year);
                                    }
                                    else
                                    {
                                        isYear = int.TryParse(lastPart, out year);
                                    }

                                    if (!isYear || year < currentYear - 1)
                                    {
                                        continue; // Yıl değil veya eski yıl, atla (işaretleme)
                                    }
                                }
                            }
                            
                            // This only adds checks; nothing already checked is cleared.
                            checkedListBoxDatabases.SetItemChecked(idx, true);
                        }
                    }
                }
                MessageBox.Show($"Seçilen gruplara ait veritabanları işaretlendi.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Any exception counts as an invalid license.
        /// </summary>
        private async Task<bool> ProcessLicenseCheck()
        {
            try
            {
                return await BackupEngine.ValidateLicenseEngineAsync(ConfigManager.Load());
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Lisans kontrolü sırasında hata: " + ex.Message);
                return false;
            }
        }

        // --- YARDIMCI METOTLAR ---

        private bool IsInternetAvailable()
        {
            // Thin wrapper over the engine's connectivity check.
            return BackupEngine.IsInternetAvailable();
        }

        /// <summary>
        /// When the license API reports a valid license, adds the owner name to the window title. A
        /// fixed client name is used when no bucket is configured. Errors are only logged and leave
        /// the title unchanged.
        /// </summary>
        private async Task LoadLicenseDetails()
        {
            try
            {
                string pcID = HardwareInfo.GetHardDriveSerialNumber();
                var config = ConfigManager.Load();
                string clientName = string.IsNullOrWhiteSpace(config.Cloud.BucketName) ? "UCKAREYEDEK" : config.Cloud.BucketName;

                var licenseDetails = await LicenseApiClient.GetLicenseDetailsAsync(clientName, pcID);

                if (licenseDetails != null && licenseDetails.IsValid)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        string ownerText = !string.IsNullOrEmpty(licenseDetails.Owner) ? $" ({licenseDetails.Owner})" : "";
                        this.Text = $"ZENVATRO YEDEK - LİSANSLI{ownerText}";
                    }));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteErrorLog("Lisans detayları yüklenemedi: " + ex.Message);
            }
        }

        private void btnLicenseInfo_Click(object sender, EventArgs e)
        {
            // Non-modal; each click opens a new instance.
            Form4 f = new Form4();
            f.Show();
        }

        private void btnNetworkSettings_Click(object sender, EventArgs e)
        {
            using (NetworkCredentialsForm form = new NetworkCredentialsForm())
            {
                form.ShowDialog();
            }
        }
        private void btnAddFolder_Click(object sender, EventArgs e)
        {
            // Form5 starts from the current list. OK replaces the list and persists both the
            // folder file and the settings.
            using (Form5 addFolderForm = new Form5(extraFolders))
            {
                if (addFolderForm.ShowDialog() == DialogResult.OK)
                {
                    extraFolders = addFolderForm.SelectedFolders.ToList();
                    SaveExtraFolders();
                    SaveUserSettings();
                }
            }
        }

        public void btnSettings_Click(object sender, EventArgs e)
        {
            using (FormSettings settingsForm = new FormSettings())
            {
                if (settingsForm.ShowDialog() == DialogResult.OK)
                {
                    // Ayarlar kaydedildikten sonra MinIO istemcisi ve yedek klasörü yeniden yüklenir.
                    InitializeMinioClient();
                    txtBackupFolder.Text = SOLDANO.Properties.Settings.Default.BackupDirectory;
                    MessageBox.Show("Ayarlar başarıyla güncellendi ve uygulandı.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
    }
}
