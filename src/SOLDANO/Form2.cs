using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.Data.SqlClient;
using SOLDANO.Properties;

namespace SOLDANO;

/// <summary>
/// Restore screen for the archives BackupEngine writes: one zip per database, named
/// &lt;bucket&gt;_&lt;database&gt;_&lt;yyyyMMdd_HH_mm&gt;.zip, holding the database's .uck backup.
/// </summary>
public class Form2 : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblArchives;
    private ListBox listBoxArchives;
    private Button btnBrowse;
    private Label lblTarget;
    private ComboBox comboBoxTarget;
    private Button btnRestore;

    private readonly string server;
    private readonly string username;
    private readonly string password;

    public Form2(string server, string username, string password)
    {
        this.server = server;
        this.username = username;
        this.password = password;
        InitializeComponent();

        listBoxArchives.Items.AddRange(FindBackupArchives(Settings.Default.BackupDirectory).Cast<object>().ToArray());
        comboBoxTarget.Items.AddRange(ConfigManager.SplitList(Settings.Default.SavedDatabaseList).Cast<object>().ToArray());
        if (listBoxArchives.Items.Count > 0) listBoxArchives.SelectedIndex = 0;
    }

    /// <summary>
    /// Database archives under the backup folder and its dated subfolders, newest first. The
    /// extra-folder archives hold no database backup and are left out.
    /// </summary>
    internal static List<string> FindBackupArchives(string backupFolder)
    {
        if (string.IsNullOrWhiteSpace(backupFolder) || !Directory.Exists(backupFolder)) return new List<string>();
        return Directory.GetFiles(backupFolder, "*.zip", SearchOption.AllDirectories)
            .Where(f => !Path.GetFileName(f).Contains("_EkKlasorler_"))
            .OrderByDescending(File.GetLastWriteTime)
            .ToList();
    }

    /// <summary>
    /// The database name an archive's file name gives: "acme_Muhasebe_20240301_14_05.zip" gives
    /// "Muhasebe" when the bucket is "acme".
    /// </summary>
    internal static string DatabaseNameFromArchive(string zipPath, string bucketName)
    {
        string name = Regex.Replace(Path.GetFileNameWithoutExtension(zipPath), @"_\d{8}_\d{2}_\d{2}$", "");
        string prefix = (string.IsNullOrWhiteSpace(bucketName) ? "PRILENOR" : bucketName) + "_";
        return name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? name.Substring(prefix.Length) : name;
    }

    /// <summary>
    /// Extracts the archive's .uck backup into targetFolder and returns its path. The password is
    /// used when one is set; errors are thrown to the caller.
    /// </summary>
    internal static string ExtractBackupFile(string zipPath, string targetFolder, string zipPassword)
    {
        using (ZipFile zip = ZipFile.Read(zipPath))
        {
            ZipEntry entry = zip.Entries.FirstOrDefault(z => z.FileName.EndsWith(".uck", StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                throw new FileNotFoundException("Arşivde .uck yedek dosyası bulunamadı: " + Path.GetFileName(zipPath));

            if (!string.IsNullOrEmpty(zipPassword))
                entry.ExtractWithPassword(targetFolder, ExtractExistingFileAction.OverwriteSilently, zipPassword);
            else
                entry.Extract(targetFolder, ExtractExistingFileAction.OverwriteSilently);

            return Path.Combine(targetFolder, entry.FileName.Replace('/', Path.DirectorySeparatorChar));
        }
    }

    private void listBoxArchives_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (listBoxArchives.SelectedItem is string zipPath)
        {
            string dbName = DatabaseNameFromArchive(zipPath, Settings.Default.MinioBucketName);
            int idx = comboBoxTarget.FindStringExact(dbName);
            if (idx >= 0) comboBoxTarget.SelectedIndex = idx;
            else comboBoxTarget.Text = dbName;
        }
    }

    private void btnBrowse_Click(object sender, EventArgs e)
    {
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
            dialog.Filter = "Yedek Arşivleri (*.zip)|*.zip";
            dialog.Title = "Geri yüklenecek yedek arşivini seçin";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                listBoxArchives.Items.Insert(0, dialog.FileName);
                listBoxArchives.SelectedIndex = 0;
            }
        }
    }

    private async void btnRestore_Click(object sender, EventArgs e)
    {
        string zipPath = listBoxArchives.SelectedItem as string;
        string targetDb = comboBoxTarget.Text.Trim();
        if (string.IsNullOrEmpty(zipPath) || string.IsNullOrEmpty(targetDb))
        {
            MessageBox.Show("Lütfen bir yedek arşivi ve hedef veritabanı seçin.", "Uyarı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        if (MessageBox.Show($"'{targetDb}' veritabanı seçilen yedekle değiştirilecek:\n\n{Path.GetFileName(zipPath)}\n\nDevam etmek istiyor musunuz?",
                "Geri Yükleme Onayı", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            return;

        string tempFolder = Path.Combine(Path.GetTempPath(), "ZenvatroRestore_" + Guid.NewGuid().ToString("N"));
        btnRestore.Enabled = false;
        Cursor = Cursors.WaitCursor;
        try
        {
            string backupFile = ExtractBackupFile(zipPath, tempFolder, Settings.Default.ZipPassword);
            await RestoreDatabaseAsync(backupFile, targetDb);
            Logger.WriteLog("Geri yükleme tamamlandı: " + targetDb + " <- " + zipPath);
            MessageBox.Show("Geri yükleme başarıyla tamamlandı: " + targetDb, "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            Logger.WriteErrorLog("Geri yükleme hatası (" + targetDb + "): " + ex.Message);
            MessageBox.Show("Geri yükleme başarısız oldu: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // The extracted backup file is removed whatever the result.
            try
            {
                if (Directory.Exists(tempFolder)) Directory.Delete(tempFolder, true);
            }
            catch { }
            btnRestore.Enabled = true;
            Cursor = Cursors.Default;
        }
    }

    private async Task RestoreDatabaseAsync(string backupFile, string databaseName)
    {
        var builder = new SqlConnectionStringBuilder
        {
            DataSource = server,
            InitialCatalog = "master",
            UserID = username,
            Password = password,
            ConnectTimeout = 30,
            TrustServerCertificate = true,
            Encrypt = false
        };

        using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
        {
            await connection.OpenAsync();
            using (SqlCommand cmd = new SqlCommand("RESTORE DATABASE @dbName FROM DISK = @backupFile WITH REPLACE", connection))
            {
                // A large restore is never cut off by the client.
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@dbName", databaseName);
                cmd.Parameters.AddWithValue("@backupFile", backupFile);
                await cmd.ExecuteNonQueryAsync();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblArchives = new Label();
        listBoxArchives = new ListBox();
        btnBrowse = new Button();
        lblTarget = new Label();
        comboBoxTarget = new ComboBox();
        btnRestore = new Button();
        SuspendLayout();
        // 
        // lblArchives
        // 
        lblArchives.Location = new Point(12, 9);
        lblArchives.Name = "lblArchives";
        lblArchives.Size = new Size(400, 20);
        lblArchives.TabIndex = 0;
        lblArchives.Text = "Yedek Arşivleri (en yeni en üstte):";
        // 
        // listBoxArchives
        // 
        listBoxArchives.HorizontalScrollbar = true;
        listBoxArchives.Location = new Point(15, 32);
        listBoxArchives.Name = "listBoxArchives";
        listBoxArchives.Size = new Size(560, 240);
        listBoxArchives.TabIndex = 1;
        listBoxArchives.SelectedIndexChanged += listBoxArchives_SelectedIndexChanged;
        // 
        // btnBrowse
        // 
        btnBrowse.Location = new Point(485, 280);
        btnBrowse.Name = "btnBrowse";
        btnBrowse.Size = new Size(90, 28);
        btnBrowse.TabIndex = 2;
        btnBrowse.Text = "Gözat";
        btnBrowse.Click += btnBrowse_Click;
        // 
        // lblTarget
        // 
        lblTarget.Location = new Point(12, 320);
        lblTarget.Name = "lblTarget";
        lblTarget.Size = new Size(150, 20);
        lblTarget.TabIndex = 3;
        lblTarget.Text = "Hedef Veritabanı:";
        // 
        // comboBoxTarget
        // 
        comboBoxTarget.Location = new Point(165, 317);
        comboBoxTarget.Name = "comboBoxTarget";
        comboBoxTarget.Size = new Size(410, 28);
        comboBoxTarget.TabIndex = 4;
        // 
        // btnRestore
        // 
        btnRestore.BackColor = Color.SteelBlue;
        btnRestore.ForeColor = Color.White;
        btnRestore.Location = new Point(15, 360);
        btnRestore.Name = "btnRestore";
        btnRestore.Size = new Size(560, 36);
        btnRestore.TabIndex = 5;
        btnRestore.Text = "Geri Yükle";
        btnRestore.UseVisualStyleBackColor = false;
        btnRestore.Click += btnRestore_Click;
        // 
        // Form2
        // 
        ClientSize = new Size(590, 410);
        Controls.Add(lblArchives);
        Controls.Add(listBoxArchives);
        Controls.Add(btnBrowse);
        Controls.Add(lblTarget);
        Controls.Add(comboBoxTarget);
        Controls.Add(btnRestore);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "Form2";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Yedekten Geri Dönme";
        ResumeLayout(false);
    }
}
