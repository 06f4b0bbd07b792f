/*
 * A modal dialog that lists the given group names as checkable items. After it closes, the caller
 * reads which were checked and whether the two-year box was ticked. OK and Cancel only set
 * DialogResult, so the caller checks the ShowDialog result before reading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SOLDANO;

public class FormGroupSelector : Form
{
    private System.ComponentModel.IContainer components;
    private Label lblInfo;
    private CheckedListBox checkedListBoxGroups;
    private CheckBox chkLast2Years;
    private Button btnOk;
    private Button btnCancel;

    public FormGroupSelector(List<string> groups)
    {
        InitializeComponent();
        // A null list gives an empty dialog rather than an exception, and each string becomes its
        // own item, so duplicates appear twice.
        checkedListBoxGroups.Items.AddRange((groups ?? new List<string>()).Cast<object>().ToArray());
    }

    /// <summary>
    /// This is rebuilt on every read from the checked items in list order, and with nothing checked
    /// it is an empty list.
    /// </summary>
    public List<string> SelectedGroups => checkedListBoxGroups.CheckedItems.Cast<object>().Select(i => i.ToString()).ToList();

    public bool Last2YearsOnly => chkLast2Years.Checked;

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
        checkedListBoxGroups = new CheckedListBox();
        chkLast2Years = new CheckBox();
        btnOk = new Button();
        btnCancel = new Button();
        SuspendLayout();
        // 
        // lblInfo
        // 
        lblInfo.Location = new Point(12, 9);
        lblInfo.Name = "lblInfo";
        lblInfo.Size = new Size(340, 20);
        lblInfo.TabIndex = 0;
        lblInfo.Text = "Veritabanları işaretlenecek firmaları seçin:";
        // 
        // checkedListBoxGroups
        // 
        checkedListBoxGroups.CheckOnClick = true;
        checkedListBoxGroups.Location = new Point(15, 32);
        checkedListBoxGroups.Name = "checkedListBoxGroups";
        checkedListBoxGroups.Size = new Size(337, 220);
        checkedListBoxGroups.TabIndex = 1;
        // 
        // chkLast2Years
        // 
        chkLast2Years.AutoSize = true;
        chkLast2Years.Location = new Point(15, 262);
        chkLast2Years.Name = "chkLast2Years";
        chkLast2Years.Size = new Size(90, 24);
        chkLast2Years.TabIndex = 2;
        chkLast2Years.Text = "Son 2 Yıl";
        // 
        // btnOk
        // 
        btnOk.DialogResult = DialogResult.OK;
        btnOk.Location = new Point(162, 292);
        btnOk.Name = "btnOk";
        btnOk.Size = new Size(90, 28);
        btnOk.TabIndex = 3;
        btnOk.Text = "Tamam";
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new Point(262, 292);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new Size(90, 28);
        btnCancel.TabIndex = 4;
        btnCancel.Text = "İptal";
        // 
        // FormGroupSelector
        // 
        AcceptButton = btnOk;
        CancelButton = btnCancel;
        ClientSize = new Size(364, 332);
        Controls.Add(lblInfo);
        Controls.Add(checkedListBoxGroups);
        Controls.Add(chkLast2Years);
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormGroupSelector";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Firma Seç";
        ResumeLayout(false);
        PerformLayout();
    }
}
