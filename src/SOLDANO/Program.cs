/*
 * Starts the Windows Forms app with Form1 as the main window, and allows only one running copy per
 * machine through a named global mutex. A second launch asks whether to bring the running copy
 * forward. If the user agrees, it finds that window by its exact title through user32, restores
 * and focuses it, and then exits without starting any UI.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace SOLDANO;

internal static class Program
{
    // Windows API tanımlamaları
    [DllImport("user32.dll")]
    private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    private const int SW_RESTORE = 9;
    private static Mutex? mutex;

    [STAThread]
    static void Main()
    {
        // Mutex ile çift çalışmayı önle
        mutex = new Mutex(true, @"Global\SOLDANO_SingleInstance", out bool createdNew);

        if (!createdNew)
        {
            if (MessageBox.Show("Uygulama zaten çalışıyor. Çalışan örneği öne getirmek ister misiniz?", "UYGULAMA ZATEN ÇALIŞIYOR", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The lookup matches the caption exactly. If the running window shows another
                // title, nothing is brought forward.
                IntPtr hWnd = FindWindow(null, "ZENVATRO YEDEK");
                if (hWnd != IntPtr.Zero)
                {
                    ShowWindowAsync(hWnd, SW_RESTORE);
                    SetForegroundWindow(hWnd);
                }
            }
            return;
        }


        try
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
        finally
        {
            // The mutex is released and disposed only after the main form closes. Errors here are
            // ignored so that shutdown is not interrupted.
            try { mutex.ReleaseMutex(); mutex.Dispose(); } catch { }
        }
    }

}
