/*
 * Edits the user name, password and path for a network share, all held in Settings.Default. The
 * user name and path are bound with DataSourceUpdateMode.Never, so typing changes nothing until
 * Save pushes each binding with WriteValue. The password is not bound: it is decrypted into its
 * box when the form opens and encrypted with Windows DPAPI for the current user on Save. Cancel,
 * Escape or closing the window leave the stored values untouched.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using SOLDANO.Properties;

namespace SOLDANO;

public class NetworkCredentialsForm : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblUsername;
    private Label lblPassword;
    private Label lblPath;
    private TextBox txtNetworkUsername;
    private TextBox txtNetworkPassword;
    private TextBox txtNetworkPath;
    private Button btnSave;
    private Button btnCancel;
    private Label label1;
    private Label label2;

    public NetworkCredentialsForm()
    {
        InitializeComponent();

        // Verileri Settings üzerinden bağlayalım; değerler yalnızca Kaydet ile yazılır
        txtNetworkUsername.DataBindings.Add("Text", Settings.Default, "NetworkUsername", false, DataSourceUpdateMode.Never);
        // Şifre ayarlarda DPAPI ile korunarak saklanır
        txtNetworkPassword.Text = UnprotectPassword(Settings.Default.NetworkPassword);
        txtNetworkPath.DataBindings.Add("Text", Settings.Default, "NetworkPath", false, DataSourceUpdateMode.Never);

        // Kaydetme butonunu varsayılan tetikleyici yapıyoruz
        this.AcceptButton = btnSave;
    }



    // Diğer Olaylar ve İşlemler
    private void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            txtNetworkUsername.DataBindings["Text"].WriteValue();
            txtNetworkPath.DataBindings["Text"].WriteValue();
            // All three values are assigned before Settings.Default.Save. Any exception keeps the
            // form open with an error box, so an OK result means the settings were written.
            Settings.Default.NetworkPassword = ProtectPassword(txtNetworkPassword.Text);
            Settings.Default.Save(); // Ayarları diske kaydet
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show("Kaydetme hatası: " + ex.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The result is Base64 text of the DPAPI blob, since the setting holds a string. An empty
    /// password is stored as an empty string, which UnprotectPassword maps back to empty.
    /// </summary>
    private static string ProtectPassword(string password)
    {
        if (string.IsNullOrEmpty(password)) return "";
        byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(data);
    }

    private static string UnprotectPassword(string stored)
    {
        if (string.IsNullOrEmpty(stored)) return "";
        try
        {
            // Only the same Windows user can decrypt the value. Text that is not Base64, or that
            // fails to decrypt, is returned unchanged, so a plain-text value shows up as it is
            // stored.
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
        catch (Exception)
        {
            return stored; // Önceki sürümler şifreyi düz metin olarak saklıyordu
        }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    private void lblUsername_Click(object sender, EventArgs e)
    {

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
        lblUsername = new Label();
        lblPassword = new Label();
        lblPath = new Label();
        txtNetworkUsername = new TextBox();
        txtNetworkPassword = new TextBox();
        txtNetworkPath = new TextBox();
        btnSave = new Button();
        btnCancel = new Button();
        label1 = new Label();
        label2 = new Label();
        SuspendLayout();
        // 
        // lblUsername
        // 
        lblUsername.AutoSize = true;
        lblUsername.Location = new Point(40, 37);
        lblUsername.Margin = new Padding(4, 0, 4, 0);
        lblUsername.Name = "lblUsername";
        lblUsername.Size = new Size(102, 16);
        lblUsername.TabIndex = 0;
        lblUsername.Text = "Ağ Kullanıcı Adı:";
        lblUsername.Click += lblUsername_Click;
        // 
        // lblPassword
        // 
        lblPassword.AutoSize = true;
        lblPassword.Location = new Point(40, 86);
        lblPassword.Margin = new Padding(4, 0, 4, 0);
        lblPassword.Name = "lblPassword";
        lblPassword.Size = new Size(67, 16);
        lblPassword.TabIndex = 1;
        lblPassword.Text = "Ağ Şifresi:";
        // 
        // lblPath
        // 
        lblPath.AutoSize = true;
        lblPath.Location = new Point(40, 135);
        lblPath.Margin = new Padding(4, 0, 4, 0);
        lblPath.Name = "lblPath";
        lblPath.Size = new Size(75, 16);
        lblPath.TabIndex = 2;
        lblPath.Text = "Ağ Konumu";
        // 
        // txtNetworkUsername
        // 
        txtNetworkUsername.Location = new Point(173, 33);
        txtNetworkUsername.Margin = new Padding(4);
        txtNetworkUsername.Name = "txtNetworkUsername";
        txtNetworkUsername.Size = new Size(265, 22);
        txtNetworkUsername.TabIndex = 3;
        // 
        // txtNetworkPassword
        // 
        txtNetworkPassword.Location = new Point(173, 82);
        txtNetworkPassword.Margin = new Padding(4);
        txtNetworkPassword.Name = "txtNetworkPassword";
        txtNetworkPassword.PasswordChar = '*';
        txtNetworkPassword.Size = new Size(265, 22);
        txtNetworkPassword.TabIndex = 4;
        // 
        // txtNetworkPath
        // 
        txtNetworkPath.Location = new Point(173, 132);
        txtNetworkPath.Margin = new Padding(4);
        txtNetworkPath.Name = "txtNetworkPath";
        txtNetworkPath.Size = new Size(265, 22);
        txtNetworkPath.TabIndex = 5;
        // 
        // btnSave
        // 
        btnSave.Location = new Point(173, 205);
        btnSave.Margin = new Padding(4);
        btnSave.Name = "btnSave";
        btnSave.Size = new Size(100, 28);
        btnSave.TabIndex = 6;
        btnSave.Text = "Kaydet";
        btnSave.UseVisualStyleBackColor = true;
        btnSave.Click += btnSave_Click;
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new Point(338, 205);
        btnCancel.Margin = new Padding(4);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(100, 28);
        btnCancel.TabIndex = 7;
        btnCancel.Text = "İptal";
        btnCancel.UseVisualStyleBackColor = true;
        btnCancel.Click += btnCancel_Click;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(40, 160);
        label1.Margin = new Padding(4, 0, 4, 0);
        label1.Name = "label1";
        label1.Size = new Size(264, 16);
        label1.TabIndex = 8;
        label1.Text = "(YEDEK KLASÖRÜNE KADAR SEÇİLMELİ)";
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(40, 185);
        label2.Margin = new Padding(4, 0, 4, 0);
        label2.Name = "label2";
        label2.Size = new Size(442, 16);
        label2.TabIndex = 9;
        label2.Text = "Ağ konumuna bağlantıda sorun olursa uyarı verir ve yedek tamamlanmaz.";
        // 
        // NetworkCredentialsForm
        // 
        AcceptButton = btnSave;
        AutoScaleDimensions = new SizeF(8F, 16F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        ClientSize = new Size(493, 246);
        Controls.Add(label2);
        Controls.Add(label1);
        Controls.Add(btnCancel);
        Controls.Add(btnSave);
        Controls.Add(txtNetworkPath);
        Controls.Add(txtNetworkPassword);
        Controls.Add(txtNetworkUsername);
        Controls.Add(lblPath);
        Controls.Add(lblPassword);
        Controls.Add(lblUsername);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Margin = new Padding(4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "NetworkCredentialsForm";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Ağ Bilgileri";
        ResumeLayout(false);
        PerformLayout();
    }
}
