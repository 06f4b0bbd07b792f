using System;
using System.Drawing;
using System.Windows.Forms;
using MyLicenseLib;

namespace SOLDANO;

public class Form4 : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblHardwareId;
    private TextBox txtHardwareId;
    private Label lblOwner;
    private Label lblExpiration;
    private Label lblDaysRemaining;
    private Label lblStatus;
    private Button btnClose;

    public Form4()
    {
        InitializeComponent();
    }

    private async void Form4_Load(object sender, EventArgs e)
    {
        string pcID = HardwareInfo.GetHardDriveSerialNumber();
        txtHardwareId.Text = pcID;

        // Same client name as Form1.LoadLicenseDetails: the bucket name, or the fixed name.
        var config = ConfigManager.Load();
        string clientName = string.IsNullOrWhiteSpace(config.Cloud.BucketName) ? "UCKAREYEDEK" : config.Cloud.BucketName;

        var details = await LicenseApiClient.GetLicenseDetailsAsync(clientName, pcID);
        if (IsDisposed) return;

        if (details == null)
        {
            lblStatus.Text = "Durum: Lisans sunucusundan yanıt alınamadı.";
        }
        else if (details.IsValid)
        {
            lblOwner.Text = "Lisans Sahibi: " + details.Owner;
            lblExpiration.Text = "Bitiş Tarihi: " + (details.ExpirationDate?.ToString("dd.MM.yyyy") ?? "-");
            lblDaysRemaining.Text = "Kalan Gün: " + details.DaysRemaining;
            lblStatus.Text = "Durum: " + details.StatusText;
        }
        else
        {
            lblStatus.Text = "Durum: " + (details.Reason ?? details.StatusText);
        }
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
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
        lblHardwareId = new Label();
        txtHardwareId = new TextBox();
        lblOwner = new Label();
        lblExpiration = new Label();
        lblDaysRemaining = new Label();
        lblStatus = new Label();
        btnClose = new Button();
        SuspendLayout();
        // 
        // lblHardwareId
        // 
        lblHardwareId.Location = new Point(12, 12);
        lblHardwareId.Name = "lblHardwareId";
        lblHardwareId.Size = new Size(200, 20);
        lblHardwareId.TabIndex = 0;
        lblHardwareId.Text = "Donanım Kimliği:";
        // 
        // txtHardwareId
        // 
        txtHardwareId.Location = new Point(15, 35);
        txtHardwareId.Name = "txtHardwareId";
        txtHardwareId.ReadOnly = true;
        txtHardwareId.Size = new Size(355, 27);
        txtHardwareId.TabIndex = 1;
        // 
        // lblOwner
        // 
        lblOwner.Location = new Point(12, 75);
        lblOwner.Name = "lblOwner";
        lblOwner.Size = new Size(358, 20);
        lblOwner.TabIndex = 2;
        lblOwner.Text = "Lisans Sahibi: -";
        // 
        // lblExpiration
        // 
        lblExpiration.Location = new Point(12, 100);
        lblExpiration.Name = "lblExpiration";
        lblExpiration.Size = new Size(358, 20);
        lblExpiration.TabIndex = 3;
        lblExpiration.Text = "Bitiş Tarihi: -";
        // 
        // lblDaysRemaining
        // 
        lblDaysRemaining.Location = new Point(12, 125);
        lblDaysRemaining.Name = "lblDaysRemaining";
        lblDaysRemaining.Size = new Size(358, 20);
        lblDaysRemaining.TabIndex = 4;
        lblDaysRemaining.Text = "Kalan Gün: -";
        // 
        // lblStatus
        // 
        lblStatus.Location = new Point(12, 150);
        lblStatus.Name = "lblStatus";
        lblStatus.Size = new Size(358, 40);
        lblStatus.TabIndex = 5;
        lblStatus.Text = "Durum: Sorgulanıyor...";
        // 
        // btnClose
        // 
        btnClose.Location = new Point(280, 195);
        btnClose.Name = "btnClose";
        btnClose.Size = new Size(90, 28);
        btnClose.TabIndex = 6;
        btnClose.Text = "Kapat";
        btnClose.Click += btnClose_Click;
        // 
        // Form4
        // 
        ClientSize = new Size(384, 235);
        Controls.Add(lblHardwareId);
        Controls.Add(txtHardwareId);
        Controls.Add(lblOwner);
        Controls.Add(lblExpiration);
        Controls.Add(lblDaysRemaining);
        Controls.Add(lblStatus);
        Controls.Add(btnClose);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "Form4";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Lisans Bilgilerim";
        Load += Form4_Load;
        ResumeLayout(false);
        PerformLayout();
    }
}
