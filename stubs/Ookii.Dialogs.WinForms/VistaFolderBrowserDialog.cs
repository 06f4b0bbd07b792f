// Stand-in for Ookii.Dialogs.WinForms' VistaFolderBrowserDialog, which no registry here serves.
// It holds only what Form1 and Form5 call and hands on to WinForms' own FolderBrowserDialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; } = "";
        public string SelectedPath { get; set; } = "";

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description, SelectedPath = SelectedPath })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK) SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
