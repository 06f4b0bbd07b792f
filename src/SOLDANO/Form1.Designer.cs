namespace SOLDANO
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.checkedListBoxDatabases = new System.Windows.Forms.CheckedListBox();
            this.checkedListBoxDays = new System.Windows.Forms.CheckedListBox();
            this.numericUpDownHour = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownMinute = new System.Windows.Forms.NumericUpDown();
            this.btnLoadDatabases = new System.Windows.Forms.Button();
            this.btnBackup = new System.Windows.Forms.Button();
            this.btnSetBackupSchedule = new System.Windows.Forms.Button();
            this.labelDiskInfo = new System.Windows.Forms.Label();
            this.progressBarDisk = new System.Windows.Forms.ProgressBar();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnSelectAllDatabases = new System.Windows.Forms.Button();
            this.btnDeselectAllDatabases = new System.Windows.Forms.Button();
            this.btnToggleSelection = new System.Windows.Forms.Button();
            this.btnRestoreScreen = new System.Windows.Forms.Button();
            this.btnSelectBackupFolder = new System.Windows.Forms.Button();
            this.txtBackupFolder = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnGroupSelect = new System.Windows.Forms.Button();
            this.btnLicenseInfo = new System.Windows.Forms.Button();
            this.btnNetworkSettings = new System.Windows.Forms.Button();
            this.btnAddFolder = new System.Windows.Forms.Button();
            this.progressBarUpload = new System.Windows.Forms.ProgressBar();
            this.lblProgress = new System.Windows.Forms.Label();
            this.btnSettings = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHour)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // checkedListBoxDatabases
            // 
            this.checkedListBoxDatabases.FormattingEnabled = true;
            this.checkedListBoxDatabases.Location = new System.Drawing.Point(13, 164);
            this.checkedListBoxDatabases.Name = "checkedListBoxDatabases";
            this.checkedListBoxDatabases.Size = new System.Drawing.Size(549, 378);
            this.checkedListBoxDatabases.TabIndex = 2;
            // 
            // checkedListBoxDays
            // 
            this.checkedListBoxDays.FormattingEnabled = true;
            this.checkedListBoxDays.Items.AddRange(new object[] {
            "Pazartesi",
            "Salı",
            "Çarşamba",
            "Perşembe",
            "Cuma",
            "Cumartesi",
            "Pazar"});
            this.checkedListBoxDays.Location = new System.Drawing.Point(183, 22);
            this.checkedListBoxDays.MultiColumn = true;
            this.checkedListBoxDays.Name = "checkedListBoxDays";
            this.checkedListBoxDays.Size = new System.Drawing.Size(531, 70);
            this.checkedListBoxDays.TabIndex = 3;
            // 
            // numericUpDownHour
            // 
            this.numericUpDownHour.Location = new System.Drawing.Point(720, 22);
            this.numericUpDownHour.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.numericUpDownHour.Name = "numericUpDownHour";
            this.numericUpDownHour.Size = new System.Drawing.Size(91, 27);
            this.numericUpDownHour.TabIndex = 4;
            // 
            // numericUpDownMinute
            // 
            this.numericUpDownMinute.Location = new System.Drawing.Point(720, 72);
            this.numericUpDownMinute.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericUpDownMinute.Name = "numericUpDownMinute";
            this.numericUpDownMinute.Size = new System.Drawing.Size(91, 27);
            this.numericUpDownMinute.TabIndex = 5;
            // 
            // btnLoadDatabases
            // 
            this.btnLoadDatabases.BackColor = System.Drawing.Color.SteelBlue;
            this.btnLoadDatabases.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnLoadDatabases.ForeColor = System.Drawing.Color.White;
            this.btnLoadDatabases.Location = new System.Drawing.Point(12, 90);
            this.btnLoadDatabases.Name = "btnLoadDatabases";
            this.btnLoadDatabases.Size = new System.Drawing.Size(325, 34);
            this.btnLoadDatabases.TabIndex = 1;
            this.btnLoadDatabases.Text = "Veritabanlarını Yükle";
            this.btnLoadDatabases.UseVisualStyleBackColor = false;
            this.btnLoadDatabases.Click += new System.EventHandler(this.btnLoadDatabases_Click);
            // 
            // btnBackup
            // 
            this.btnBackup.BackColor = System.Drawing.Color.SteelBlue;
            this.btnBackup.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnBackup.ForeColor = System.Drawing.Color.White;
            this.btnBackup.Location = new System.Drawing.Point(567, 307);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(244, 30);
            this.btnBackup.TabIndex = 6;
            this.btnBackup.Text = "Şimdi Yedekle";
            this.btnBackup.UseVisualStyleBackColor = false;
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // btnSetBackupSchedule
            // 
            this.btnSetBackupSchedule.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSetBackupSchedule.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnSetBackupSchedule.ForeColor = System.Drawing.Color.White;
            this.btnSetBackupSchedule.Location = new System.Drawing.Point(673, 100);
            this.btnSetBackupSchedule.Name = "btnSetBackupSchedule";
            this.btnSetBackupSchedule.Size = new System.Drawing.Size(148, 58);
            this.btnSetBackupSchedule.TabIndex = 7;
            this.btnSetBackupSchedule.Text = "Zamanlama Belirle / Ayarları Kaydet";
            this.btnSetBackupSchedule.UseVisualStyleBackColor = false;
            this.btnSetBackupSchedule.Click += new System.EventHandler(this.btnSetBackupSchedule_Click);
            // 
            // labelDiskInfo
            // 
            this.labelDiskInfo.AutoSize = true;
            this.labelDiskInfo.BackColor = System.Drawing.SystemColors.Control;
            this.labelDiskInfo.Location = new System.Drawing.Point(568, 288);
            this.labelDiskInfo.Name = "labelDiskInfo";
            this.labelDiskInfo.Size = new System.Drawing.Size(0, 20);
            this.labelDiskInfo.TabIndex = 10;
            this.labelDiskInfo.Click += new System.EventHandler(this.labelDiskInfo_Click);
            // 
            // progressBarDisk
            // 
            this.progressBarDisk.Location = new System.Drawing.Point(567, 251);
            this.progressBarDisk.Name = "progressBarDisk";
            this.progressBarDisk.Size = new System.Drawing.Size(244, 34);
            this.progressBarDisk.TabIndex = 11;
            this.progressBarDisk.Click += new System.EventHandler(this.progressBarDisk_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(567, 371);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(244, 137);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 15;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.SystemColors.Window;
            this.label4.Font = new System.Drawing.Font("MS Reference Sans Serif", 10.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label4.Location = new System.Drawing.Point(585, 485);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(163, 23);
            this.label4.TabIndex = 16;
            this.label4.Text = "0850 000 00 00";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Location = new System.Drawing.Point(364, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 20);
            this.label1.TabIndex = 17;
            this.label1.Text = "Yedek gün ve saatini seçin";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Location = new System.Drawing.Point(742, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 20);
            this.label2.TabIndex = 18;
            this.label2.Text = "Saat";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.Location = new System.Drawing.Point(742, 53);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 20);
            this.label3.TabIndex = 19;
            this.label3.Text = "Dakika";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.SystemColors.Control;
            this.label5.Font = new System.Drawing.Font("MS Reference Sans Serif", 10.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.label5.Location = new System.Drawing.Point(567, 225);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(181, 23);
            this.label5.TabIndex = 20;
            this.label5.Text = "Boş Alan Durumu";
            // 
            // btnSelectAllDatabases
            // 
            this.btnSelectAllDatabases.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSelectAllDatabases.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnSelectAllDatabases.ForeColor = System.Drawing.Color.White;
            this.btnSelectAllDatabases.Location = new System.Drawing.Point(12, 130);
            this.btnSelectAllDatabases.Name = "btnSelectAllDatabases";
            this.btnSelectAllDatabases.Size = new System.Drawing.Size(156, 28);
            this.btnSelectAllDatabases.TabIndex = 21;
            this.btnSelectAllDatabases.Text = "Tümünü Seç";
            this.btnSelectAllDatabases.UseVisualStyleBackColor = false;
            this.btnSelectAllDatabases.Click += new System.EventHandler(this.btnSelectAllDatabases_Click);
            // 
            // btnDeselectAllDatabases
            // 
            this.btnDeselectAllDatabases.BackColor = System.Drawing.Color.SteelBlue;
            this.btnDeselectAllDatabases.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnDeselectAllDatabases.ForeColor = System.Drawing.Color.White;
            this.btnDeselectAllDatabases.Location = new System.Drawing.Point(174, 130);
            this.btnDeselectAllDatabases.Name = "btnDeselectAllDatabases";
            this.btnDeselectAllDatabases.Size = new System.Drawing.Size(163, 28);
            this.btnDeselectAllDatabases.TabIndex = 22;
            this.btnDeselectAllDatabases.Text = "Tümünü Kaldır";
            this.btnDeselectAllDatabases.UseVisualStyleBackColor = false;
            this.btnDeselectAllDatabases.Click += new System.EventHandler(this.btnDeselectAllDatabases_Click);
            // 
            // btnToggleSelection
            // 
            this.btnToggleSelection.BackColor = System.Drawing.Color.SteelBlue;
            this.btnToggleSelection.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnToggleSelection.ForeColor = System.Drawing.Color.White;
            this.btnToggleSelection.Location = new System.Drawing.Point(343, 130);
            this.btnToggleSelection.Name = "btnToggleSelection";
            this.btnToggleSelection.Size = new System.Drawing.Size(163, 28);
            this.btnToggleSelection.TabIndex = 23;
            this.btnToggleSelection.Text = "Tersini Seç";
            this.btnToggleSelection.UseVisualStyleBackColor = false;
            this.btnToggleSelection.Click += new System.EventHandler(this.btnToggleSelection_Click);
            // 
            // btnRestoreScreen
            // 
            this.btnRestoreScreen.BackColor = System.Drawing.Color.SteelBlue;
            this.btnRestoreScreen.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnRestoreScreen.ForeColor = System.Drawing.Color.White;
            this.btnRestoreScreen.Location = new System.Drawing.Point(567, 511);
            this.btnRestoreScreen.Name = "btnRestoreScreen";
            this.btnRestoreScreen.Size = new System.Drawing.Size(248, 31);
            this.btnRestoreScreen.TabIndex = 24;
            this.btnRestoreScreen.Text = "Yedekten Geri Dönme Ekranına Geç";
            this.btnRestoreScreen.UseVisualStyleBackColor = false;
            this.btnRestoreScreen.Click += new System.EventHandler(this.btnRestoreScreen_Click);
            // 
            // btnSelectBackupFolder
            // 
            this.btnSelectBackupFolder.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSelectBackupFolder.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnSelectBackupFolder.ForeColor = System.Drawing.Color.White;
            this.btnSelectBackupFolder.Location = new System.Drawing.Point(567, 192);
            this.btnSelectBackupFolder.Name = "btnSelectBackupFolder";
            this.btnSelectBackupFolder.Size = new System.Drawing.Size(244, 30);
            this.btnSelectBackupFolder.TabIndex = 25;
            this.btnSelectBackupFolder.Text = "Yedek Klasörü Belirle";
            this.btnSelectBackupFolder.UseVisualStyleBackColor = false;
            this.btnSelectBackupFolder.Click += new System.EventHandler(this.btnSelectBackupFolder_Click);
            // 
            // txtBackupFolder
            // 
            this.txtBackupFolder.Location = new System.Drawing.Point(567, 164);
            this.txtBackupFolder.Name = "txtBackupFolder";
            this.txtBackupFolder.ReadOnly = true;
            this.txtBackupFolder.Size = new System.Drawing.Size(244, 27);
            this.txtBackupFolder.TabIndex = 26;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 37);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(153, 20);
            this.label7.TabIndex = 30;
            this.label7.Text = "Ağ Üzerindeki Konum";
            // 
            // btnGroupSelect
            // 
            this.btnGroupSelect.BackColor = System.Drawing.Color.SteelBlue;
            this.btnGroupSelect.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnGroupSelect.ForeColor = System.Drawing.Color.White;
            this.btnGroupSelect.Location = new System.Drawing.Point(343, 100);
            this.btnGroupSelect.Name = "btnGroupSelect";
            this.btnGroupSelect.Size = new System.Drawing.Size(163, 28);
            this.btnGroupSelect.TabIndex = 33;
            this.btnGroupSelect.Text = "Firma Seç";
            this.btnGroupSelect.UseVisualStyleBackColor = false;
            this.btnGroupSelect.Click += new System.EventHandler(this.btnGroupSelect_Click);
            // 
            // btnLicenseInfo
            // 
            this.btnLicenseInfo.BackColor = System.Drawing.Color.SteelBlue;
            this.btnLicenseInfo.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnLicenseInfo.ForeColor = System.Drawing.Color.White;
            this.btnLicenseInfo.Location = new System.Drawing.Point(567, 337);
            this.btnLicenseInfo.Name = "btnLicenseInfo";
            this.btnLicenseInfo.Size = new System.Drawing.Size(244, 30);
            this.btnLicenseInfo.TabIndex = 34;
            this.btnLicenseInfo.Text = "Lisans Bilgilerim";
            this.btnLicenseInfo.UseVisualStyleBackColor = false;
            this.btnLicenseInfo.Click += new System.EventHandler(this.btnLicenseInfo_Click);
            // 
            // btnNetworkSettings
            // 
            this.btnNetworkSettings.BackColor = System.Drawing.Color.SteelBlue;
            this.btnNetworkSettings.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnNetworkSettings.ForeColor = System.Drawing.Color.White;
            this.btnNetworkSettings.Location = new System.Drawing.Point(14, 60);
            this.btnNetworkSettings.Name = "btnNetworkSettings";
            this.btnNetworkSettings.Size = new System.Drawing.Size(163, 24);
            this.btnNetworkSettings.TabIndex = 35;
            this.btnNetworkSettings.Text = "Ağ ayarları";
            this.btnNetworkSettings.UseVisualStyleBackColor = false;
            this.btnNetworkSettings.Click += new System.EventHandler(this.btnNetworkSettings_Click);
            // 
            // btnAddFolder
            // 
            this.btnAddFolder.BackColor = System.Drawing.Color.SteelBlue;
            this.btnAddFolder.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnAddFolder.ForeColor = System.Drawing.Color.White;
            this.btnAddFolder.Location = new System.Drawing.Point(504, 100);
            this.btnAddFolder.Name = "btnAddFolder";
            this.btnAddFolder.Size = new System.Drawing.Size(163, 58);
            this.btnAddFolder.TabIndex = 36;
            this.btnAddFolder.Text = "Yedeklenecek ek klasörleri seç";
            this.btnAddFolder.UseVisualStyleBackColor = false;
            this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);
            // 
            // progressBarUpload
            // 
            this.progressBarUpload.Location = new System.Drawing.Point(14, 548);
            this.progressBarUpload.Name = "progressBarUpload";
            this.progressBarUpload.Size = new System.Drawing.Size(548, 34);
            this.progressBarUpload.TabIndex = 37;
            // 
            // lblProgress
            // 
            this.lblProgress.AutoSize = true;
            this.lblProgress.BackColor = System.Drawing.SystemColors.Control;
            this.lblProgress.Location = new System.Drawing.Point(568, 560);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(165, 20);
            this.lblProgress.TabIndex = 38;
            this.lblProgress.Text = "Buluta Yükleme Yüzdesi";
            // 
            // btnSettings
            // 
            this.btnSettings.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSettings.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(162)));
            this.btnSettings.ForeColor = System.Drawing.Color.White;
            this.btnSettings.Location = new System.Drawing.Point(14, 10);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(163, 24);
            this.btnSettings.TabIndex = 40;
            this.btnSettings.Text = "Ayarlar";
            this.btnSettings.UseVisualStyleBackColor = false;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(823, 602);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.progressBarUpload);
            this.Controls.Add(this.btnAddFolder);
            this.Controls.Add(this.btnNetworkSettings);
            this.Controls.Add(this.btnLicenseInfo);
            this.Controls.Add(this.btnGroupSelect);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtBackupFolder);
            this.Controls.Add(this.btnSelectBackupFolder);
            this.Controls.Add(this.btnRestoreScreen);
            this.Controls.Add(this.btnToggleSelection);
            this.Controls.Add(this.btnDeselectAllDatabases);
            this.Controls.Add(this.btnSelectAllDatabases);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelDiskInfo);
            this.Controls.Add(this.btnSetBackupSchedule);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.numericUpDownMinute);
            this.Controls.Add(this.numericUpDownHour);
            this.Controls.Add(this.checkedListBoxDays);
            this.Controls.Add(this.checkedListBoxDatabases);
            this.Controls.Add(this.btnLoadDatabases);
            this.Controls.Add(this.progressBarDisk);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZENVATRO YEDEK";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHour)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckedListBox checkedListBoxDatabases;
        private System.Windows.Forms.CheckedListBox checkedListBoxDays;
        private System.Windows.Forms.NumericUpDown numericUpDownHour;
        private System.Windows.Forms.NumericUpDown numericUpDownMinute;
        private System.Windows.Forms.Button btnLoadDatabases;
        private System.Windows.Forms.Button btnBackup;
        private System.Windows.Forms.Button btnSetBackupSchedule;
        private System.Windows.Forms.Label labelDiskInfo;
        private System.Windows.Forms.ProgressBar progressBarDisk;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnSelectAllDatabases;
        private System.Windows.Forms.Button btnDeselectAllDatabases;
        private System.Windows.Forms.Button btnToggleSelection;
        private System.Windows.Forms.Button btnRestoreScreen;
        private System.Windows.Forms.Button btnSelectBackupFolder;
        private System.Windows.Forms.TextBox txtBackupFolder;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnGroupSelect;
        private System.Windows.Forms.Button btnLicenseInfo;
        private System.Windows.Forms.Button btnNetworkSettings;
        private System.Windows.Forms.Button btnAddFolder;
        private System.Windows.Forms.ProgressBar progressBarUpload;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Button btnSettings;
    }
}
