/*
 * Shows a fixed-size dialog that displays this machine's hardware identifier and type, and edits
 * three stored settings: an access key, a secret key and a bucket name. The constructor fills the
 * text boxes from Settings.Default and asks HardwareInfo for the identifier, its description and a
 * virtual-machine flag. Saving trims and persists the three values, then asks ConfigManager to
 * resync from the settings. The dialog closes with DialogResult.OK, so a caller can tell a save
 * from a plain close.
 */
using System;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;
using MyLicenseLib;
using SOLDANO.Properties;

namespace SOLDANO;public class FrmLicenseSetup : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblInfo;
    private Label lblHardwareId;
    private TextBox txtHardwareId;
    private Button btnCopyId;
    private Label lblHardwareType;
    private Label lblAccessKey;
    private TextBox txtAccessKey;
    private Label lblSecretKey;
    private TextBox txtSecretKey;
    private Label lblBucket;
    private TextBox txtBucketName;
    private Button btnSave;

    public FrmLicenseSetup()
    {
        // The controls must exist before the two loaders run, because both write straight into the
        // text boxes and the type label.
        InitializeComponent();
        LoadSavedSettings();
        LoadHardwareId();
    }

    private void FrmLicanseSetup_Load(object sender, EventArgs e)
    {
        LoadSavedSettings();
    }

    private void LoadSavedSettings()
    {
        txtAccessKey.Text = Settings.Default.MinioAccessKey;
        txtSecretKey.Text = Settings.Default.MinioSecretKey;
        txtBucketName.Text = Settings.Default.MinioBucketName;
    }

    private void LoadHardwareId()
    {
        string id = HardwareInfo.GetHardwareId();
        txtHardwareId.Text = id;
        
        string typeDesc = HardwareInfo.GetSystemTypeDescription();
        lblHardwareType.Text = $"Cihaz Tipi: {typeDesc}";
        
        // Colour is the only visual marker of the machine kind: medium blue for a virtual machine,
        // and otherwise the same dark slate gray the designer sets.
        if (HardwareInfo.IsVirtualMachine())
        {
            lblHardwareType.ForeColor = Color.MediumBlue;
        }
        else
        {
            lblHardwareType.ForeColor = Color.DarkSlateGray;
        }
    }

    private void btnCopyId_Click(object sender, EventArgs e)
    {
        // An identifier that is only whitespace counts as missing, so nothing is copied and a
        // warning is shown instead.
        if (!string.IsNullOrWhiteSpace(txtHardwareId.Text))
        {
            Clipboard.SetText(txtHardwareId.Text);
            MessageBox.Show(
                $"Donanım Kimliği panoya kopyalandı:\n\n{txtHardwareId.Text}\n\n({lblHardwareType.Text})", 
                "Kopyalandı", 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Information
            );
        }
        else
        {
            MessageBox.Show(
                "Donanım kimliği tespit edilemedi!", 
                "Uyarı", 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Warning
            );
        }
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        // Trimming drops leading and trailing spaces or line breaks from pasted keys, and Save
        // writes the values before the sync below reads them.
        Settings.Default.MinioAccessKey = txtAccessKey.Text.Trim();
        Settings.Default.MinioSecretKey = txtSecretKey.Text.Trim();
        Settings.Default.MinioBucketName = txtBucketName.Text.Trim();
        Settings.Default.Save();

        // MinIO ayarlarını ConfigManager ile senkronize et
        try
        {
            // A sync failure is only logged. The saved message and the OK result still follow,
            // because the settings were already written.
            ConfigManager.SyncFromSettings();
        }
        catch (Exception ex)
        {
            Logger.WriteErrorLog("FrmLicenseSetup ConfigManager sync error: " + ex.Message);
        }

        MessageBox.Show("Ayarlar kaydedildi.", "Bilgi", MessageBoxButtons.OK, MessageBoxIcon.Information);

        DialogResult = DialogResult.OK;
        Close();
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
        lblInfo = new Label();
        lblHardwareId = new Label();
        txtHardwareId = new TextBox();
        btnCopyId = new Button();
        lblHardwareType = new Label();
        lblAccessKey = new Label();
        txtAccessKey = new TextBox();
        lblSecretKey = new Label();
        txtSecretKey = new TextBox();
        lblBucket = new Label();
        txtBucketName = new TextBox();
        btnSave = new Button();
        SuspendLayout();
        // 
        // lblInfo
        // 
        lblInfo.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
        lblInfo.Location = new Point(12, 9);
        lblInfo.Name = "lblInfo";
        lblInfo.Size = new Size(360, 25);
        lblInfo.TabIndex = 0;
        lblInfo.Text = "Uygulama Aktivasyonu Ayarları";
        // 
        // lblHardwareId
        // 
        lblHardwareId.Location = new Point(12, 45);
        lblHardwareId.Name = "lblHardwareId";
        lblHardwareId.Size = new Size(150, 20);
        lblHardwareId.TabIndex = 1;
        lblHardwareId.Text = "Donanım Kimliğiniz:";
        // 
        // txtHardwareId
        // 
        txtHardwareId.Location = new Point(15, 65);
        txtHardwareId.Name = "txtHardwareId";
        txtHardwareId.ReadOnly = true;
        txtHardwareId.Size = new Size(260, 27);
        txtHardwareId.TabIndex = 2;
        // 
        // btnCopyId
        // 
        btnCopyId.Location = new Point(280, 64);
        btnCopyId.Name = "btnCopyId";
        btnCopyId.Size = new Size(80, 26);
        btnCopyId.TabIndex = 3;
        btnCopyId.Text = "Kopyala";
        btnCopyId.Click += btnCopyId_Click;
        // 
        // lblHardwareType
        // 
        lblHardwareType.AutoSize = true;
        lblHardwareType.Font = new Font("Segoe UI", 8.25F, FontStyle.Italic);
        lblHardwareType.ForeColor = Color.DarkSlateGray;
        lblHardwareType.Location = new Point(15, 98);
        lblHardwareType.Name = "lblHardwareType";
        lblHardwareType.Size = new Size(160, 19);
        lblHardwareType.TabIndex = 4;
        lblHardwareType.Text = "Cihaz Tipi: Tespit ediliyor...";
        // 
        // lblAccessKey
        // 
        lblAccessKey.Location = new Point(12, 160);
        lblAccessKey.Name = "lblAccessKey";
        lblAccessKey.Size = new Size(200, 20);
        lblAccessKey.TabIndex = 6;
        lblAccessKey.Text = "Access Key:";
        // 
        // txtAccessKey
        // 
        txtAccessKey.Location = new Point(15, 180);
        txtAccessKey.Name = "txtAccessKey";
        txtAccessKey.Size = new Size(345, 27);
        txtAccessKey.TabIndex = 7;
        // 
        // lblSecretKey
        // 
        lblSecretKey.Location = new Point(12, 215);
        lblSecretKey.Name = "lblSecretKey";
        lblSecretKey.Size = new Size(200, 20);
        lblSecretKey.TabIndex = 8;
        lblSecretKey.Text = "Secret Key:";
        // 
        // txtSecretKey
        // 
        txtSecretKey.Location = new Point(15, 235);
        txtSecretKey.Name = "txtSecretKey";
        txtSecretKey.PasswordChar = '*';
        txtSecretKey.Size = new Size(345, 27);
        txtSecretKey.TabIndex = 9;
        // 
        // lblBucket
        // 
        lblBucket.Location = new Point(12, 270);
        lblBucket.Name = "lblBucket";
        lblBucket.Size = new Size(200, 20);
        lblBucket.TabIndex = 10;
        lblBucket.Text = "Müşteri / Bucket No:";
        // 
        // txtBucketName
        // 
        txtBucketName.Location = new Point(15, 290);
        txtBucketName.Name = "txtBucketName";
        txtBucketName.Size = new Size(345, 27);
        txtBucketName.TabIndex = 11;
        // 
        // btnSave
        // 
        btnSave.BackColor = Color.LightGreen;
        btnSave.FlatStyle = FlatStyle.Flat;
        btnSave.Location = new Point(15, 335);
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(345, 40);
        btnSave.TabIndex = 12;
        btnSave.Text = "Ayarları Kaydet ve Devam Et";
        btnSave.UseVisualStyleBackColor = false;
        btnSave.Click += btnSave_Click;
        // 
        // FrmLicenseSetup
        // 
        ClientSize = new Size(380, 400);
        Controls.Add(lblInfo);
        Controls.Add(lblHardwareId);
        Controls.Add(txtHardwareId);
        Controls.Add(btnCopyId);
        Controls.Add(lblHardwareType);
        Controls.Add(lblAccessKey);
        Controls.Add(txtAccessKey);
        Controls.Add(lblSecretKey);
        Controls.Add(txtSecretKey);
        Controls.Add(lblBucket);
        Controls.Add(txtBucketName);
        Controls.Add(btnSave);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FrmLicenseSetup";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Zenvatro Yedek - Aktivasyon";
        ResumeLayout(false);
        PerformLayout();
    }
}
