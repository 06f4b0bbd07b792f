/*
 * A modal dialog that edits the per-user Settings: SQL connection, backup folder, archive
 * password, recipient email and two option flags. The constructor fills each control from
 * Settings.Default. Save writes the values back, persists them with Settings.Default.Save and then
 * asks ConfigManager to sync from those settings. Cancel only closes with DialogResult.Cancel, so
 * nothing is written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLDANO.Properties;

namespace SOLDANO;

public class FormSettings : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblSqlInstance;
    private TextBox txtSqlInstance;
    private Label lblUsername;
    private TextBox txtUsername;
    private Label lblPassword;
    private TextBox txtPassword;
    private Label lblBackupDirectory;
    private TextBox txtBackupDirectory;
    private Label lblZipPassword;
    private TextBox txtZipPassword;
    private Label lblRecipientEmail;
    private TextBox txtRecipientEmail;
    private CheckBox chkOnlyLocalBackup;
    private CheckBox chkEmailNotification;
    private Button btnSave;
    private Button btnCancel;

    public FormSettings()
    {
        InitializeComponent();

        txtSqlInstance.Text = Settings.Default.SqlInstance;
        txtUsername.Text = Settings.Default.Username;
        txtPassword.Text = Settings.Default.Password;
        txtBackupDirectory.Text = Settings.Default.BackupDirectory;
        txtZipPassword.Text = Settings.Default.ZipPassword;
        txtRecipientEmail.Text = Settings.Default.RecipientEmail;
        chkOnlyLocalBackup.Checked = Settings.Default.OnlyLocalBackup;
        chkEmailNotification.Checked = Settings.Default.EmailNotificationEnabled;
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        // Names, paths and the email are trimmed, but the two password fields below are stored
        // exactly as typed, so leading or trailing spaces in them are kept.
        Settings.Default.SqlInstance = txtSqlInstance.Text.Trim();
        Settings.Default.Username = txtUsername.Text.Trim();
        Settings.Default.Password = txtPassword.Text;
        Settings.Default.BackupDirectory = txtBackupDirectory.Text.Trim();
        Settings.Default.ZipPassword = txtZipPassword.Text;
        Settings.Default.RecipientEmail = txtRecipientEmail.Text.Trim();
        Settings.Default.OnlyLocalBackup = chkOnlyLocalBackup.Checked;
        Settings.Default.EmailNotificationEnabled = chkEmailNotification.Checked;
        Settings.Default.Save();

        // The settings are already saved at this point, so a failed sync is only logged and the
        // dialog still closes with OK.
        try
        {
            ConfigManager.SyncFromSettings();
        }
        catch (Exception ex)
        {
            Logger.WriteErrorLog("FormSettings ConfigManager sync error: " + ex.Message);
        }

        // Setting DialogResult makes the caller's ShowDialog return OK rather than Cancel.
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
        lblSqlInstance = new Label();
        txtSqlInstance = new TextBox();
        lblUsername = new Label();
        txtUsername = new TextBox();
        lblPassword = new Label();
        txtPassword = new TextBox();
        lblBackupDirectory = new Label();
        txtBackupDirectory = new TextBox();
        lblZipPassword = new Label();
        txtZipPassword = new TextBox();
        lblRecipientEmail = new Label();
        txtRecipientEmail = new TextBox();
        chkOnlyLocalBackup = new CheckBox();
        chkEmailNotification = new CheckBox();
        btnSave = new Button();
        btnCancel = new Button();
        SuspendLayout();
        // 
        // lblSqlInstance
        // 
        lblSqlInstance.Location = new Point(12, 18);
        lblSqlInstance.Name = "lblSqlInstance";
        lblSqlInstance.Size = new Size(140, 20);
        lblSqlInstance.TabIndex = 0;
        lblSqlInstance.Text = "SQL Sunucu:";
        // 
        // txtSqlInstance
        // 
        txtSqlInstance.Location = new Point(160, 15);
        txtSqlInstance.Name = "txtSqlInstance";
        txtSqlInstance.Size = new Size(260, 27);
        txtSqlInstance.TabIndex = 1;
        // 
        // lblUsername
        // 
        lblUsername.Location = new Point(12, 53);
        lblUsername.Name = "lblUsername";
        lblUsername.Size = new Size(140, 20);
        lblUsername.TabIndex = 2;
        lblUsername.Text = "Kullanıcı Adı:";
        // 
        // txtUsername
        // 
        txtUsername.Location = new Point(160, 50);
        txtUsername.Name = "txtUsername";
        txtUsername.Size = new Size(260, 27);
        txtUsername.TabIndex = 3;
        // 
        // lblPassword
        // 
        lblPassword.Location = new Point(12, 88);
        lblPassword.Name = "lblPassword";
        lblPassword.Size = new Size(140, 20);
        lblPassword.TabIndex = 4;
        lblPassword.Text = "Şifre:";
        // 
        // txtPassword
        // 
        txtPassword.Location = new Point(160, 85);
        txtPassword.Name = "txtPassword";
        txtPassword.PasswordChar = '*';
        txtPassword.Size = new Size(260, 27);
        txtPassword.TabIndex = 5;
        // 
        // lblBackupDirectory
        // 
        lblBackupDirectory.Location = new Point(12, 123);
        lblBackupDirectory.Name = "lblBackupDirectory";
        lblBackupDirectory.Size = new Size(140, 20);
        lblBackupDirectory.TabIndex = 6;
        lblBackupDirectory.Text = "Yedek Klasörü:";
        // 
        // txtBackupDirectory
        // 
        txtBackupDirectory.Location = new Point(160, 120);
        txtBackupDirectory.Name = "txtBackupDirectory";
        txtBackupDirectory.Size = new Size(260, 27);
        txtBackupDirectory.TabIndex = 7;
        // 
        // lblZipPassword
        // 
        lblZipPassword.Location = new Point(12, 158);
        lblZipPassword.Name = "lblZipPassword";
        lblZipPassword.Size = new Size(140, 20);
        lblZipPassword.TabIndex = 8;
        lblZipPassword.Text = "ZIP Şifresi:";
        // 
        // txtZipPassword
        // 
        txtZipPassword.Location = new Point(160, 155);
        txtZipPassword.Name = "txtZipPassword";
        txtZipPassword.PasswordChar = '*';
        txtZipPassword.Size = new Size(260, 27);
        txtZipPassword.TabIndex = 9;
        // 
        // lblRecipientEmail
        // 
        lblRecipientEmail.Location = new Point(12, 193);
        lblRecipientEmail.Name = "lblRecipientEmail";
        lblRecipientEmail.Size = new Size(140, 20);
        lblRecipientEmail.TabIndex = 10;
        lblRecipientEmail.Text = "Alıcı E-posta:";
        // 
        // txtRecipientEmail
        // 
        txtRecipientEmail.Location = new Point(160, 190);
        txtRecipientEmail.Name = "txtRecipientEmail";
        txtRecipientEmail.Size = new Size(260, 27);
        txtRecipientEmail.TabIndex = 11;
        // 
        // chkOnlyLocalBackup
        // 
        chkOnlyLocalBackup.AutoSize = true;
        chkOnlyLocalBackup.Location = new Point(160, 225);
        chkOnlyLocalBackup.Name = "chkOnlyLocalBackup";
        chkOnlyLocalBackup.Size = new Size(260, 24);
        chkOnlyLocalBackup.TabIndex = 12;
        chkOnlyLocalBackup.Text = "Sadece yerel yedek al (buluta yükleme)";
        // 
        // chkEmailNotification
        // 
        chkEmailNotification.AutoSize = true;
        chkEmailNotification.Location = new Point(160, 255);
        chkEmailNotification.Name = "chkEmailNotification";
        chkEmailNotification.Size = new Size(260, 24);
        chkEmailNotification.TabIndex = 13;
        chkEmailNotification.Text = "E-posta bildirimleri açık";
        // 
        // btnSave
        // 
        btnSave.Location = new Point(230, 295);
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(90, 28);
        btnSave.TabIndex = 14;
        btnSave.Text = "Kaydet";
        btnSave.Click += btnSave_Click;
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new Point(330, 295);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(90, 28);
        btnCancel.TabIndex = 15;
        btnCancel.Text = "İptal";
        // 
        // FormSettings
        // 
        AcceptButton = btnSave;
        CancelButton = btnCancel;
        ClientSize = new Size(436, 335);
        Controls.Add(lblSqlInstance);
        Controls.Add(txtSqlInstance);
        Controls.Add(lblUsername);
        Controls.Add(txtUsername);
        Controls.Add(lblPassword);
        Controls.Add(txtPassword);
        Controls.Add(lblBackupDirectory);
        Controls.Add(txtBackupDirectory);
        Controls.Add(lblZipPassword);
        Controls.Add(txtZipPassword);
        Controls.Add(lblRecipientEmail);
        Controls.Add(txtRecipientEmail);
        Controls.Add(chkOnlyLocalBackup);
        Controls.Add(chkEmailNotification);
        Controls.Add(btnSave);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormSettings";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Ayarlar";
        ResumeLayout(false);
        PerformLayout();
    }
}
