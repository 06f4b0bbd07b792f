using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ookii.Dialogs.WinForms;

namespace SOLDANO;

public class Form5 : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblInfo;
    private ListBox listBoxFolders;
    private Button btnAdd;
    private Button btnRemove;
    private Button btnOk;
    private Button btnCancel;

    public Form5(List<string> extraFolders)
    {
        InitializeComponent();
        listBoxFolders.Items.AddRange((extraFolders ?? new List<string>()).Cast<object>().ToArray());
    }

    /// <summary>
    /// The folders as the list shows them when the dialog closes.
    /// </summary>
    public List<string> SelectedFolders => listBoxFolders.Items.Cast<object>().Select(i => i.ToString()).ToList();

    private void btnAdd_Click(object sender, EventArgs e)
    {
        var dialog = new VistaFolderBrowserDialog();
        dialog.Description = "Yedeklenecek klasörü seçin";
        if (dialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
        {
            if (!listBoxFolders.Items.Contains(dialog.SelectedPath))
                listBoxFolders.Items.Add(dialog.SelectedPath);
        }
    }

    private void btnRemove_Click(object sender, EventArgs e)
    {
        if (listBoxFolders.SelectedIndex >= 0)
            listBoxFolders.Items.RemoveAt(listBoxFolders.SelectedIndex);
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
        listBoxFolders = new ListBox();
        btnAdd = new Button();
        btnRemove = new Button();
        btnOk = new Button();
        btnCancel = new Button();
        SuspendLayout();
        // 
        // lblInfo
        // 
        lblInfo.Location = new Point(12, 9);
        lblInfo.Name = "lblInfo";
        lblInfo.Size = new Size(460, 20);
        lblInfo.TabIndex = 0;
        lblInfo.Text = "Veritabanlarıyla birlikte yedeklenecek klasörler:";
        // 
        // listBoxFolders
        // 
        listBoxFolders.Location = new Point(15, 32);
        listBoxFolders.Name = "listBoxFolders";
        listBoxFolders.Size = new Size(457, 180);
        listBoxFolders.TabIndex = 1;
        // 
        // btnAdd
        // 
        btnAdd.Location = new Point(15, 222);
        btnAdd.Name = "btnAdd";
        btnAdd.Size = new Size(110, 28);
        btnAdd.TabIndex = 2;
        btnAdd.Text = "Klasör Ekle";
        btnAdd.Click += btnAdd_Click;
        // 
        // btnRemove
        // 
        btnRemove.Location = new Point(131, 222);
        btnRemove.Name = "btnRemove";
        btnRemove.Size = new Size(110, 28);
        btnRemove.TabIndex = 3;
        btnRemove.Text = "Seçileni Kaldır";
        btnRemove.Click += btnRemove_Click;
        // 
        // btnOk
        // 
        btnOk.DialogResult = DialogResult.OK;
        btnOk.Location = new Point(282, 222);
        btnOk.Name = "btnOk";
        btnOk.Size = new Size(90, 28);
        btnOk.TabIndex = 4;
        btnOk.Text = "Tamam";
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new Point(382, 222);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(90, 28);
        btnCancel.TabIndex = 5;
        btnCancel.Text = "İptal";
        // 
        // Form5
        // 
        AcceptButton = btnOk;
        CancelButton = btnCancel;
        ClientSize = new Size(484, 262);
        Controls.Add(lblInfo);
        Controls.Add(listBoxFolders);
        Controls.Add(btnAdd);
        Controls.Add(btnRemove);
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "Form5";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Yedeklenecek ek klasörleri seç";
        ResumeLayout(false);
    }
}
