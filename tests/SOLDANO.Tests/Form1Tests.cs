/*
 * Runs the real Form1 through its startup inside a message loop on the shared UI thread and lets
 * Ui.DialogAnswerer answer the dialogs it opens. No licence server is started in these tests, so
 * the licence check fails and each test expects startup to continue despite that failure.
 * LoadForm1 keeps running the form until a given condition holds and returns every message-box
 * text it saw. The resume test saves a BackupState first, so startup finds an unfinished job, and
 * then checks both answers to the prompt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SOLDANO;
using Xunit;

namespace SOLDANO.Tests
{
    public class Form1Tests : TestBase
    {
        /// <summary>
        /// BackupEngine returns this text when the licence check fails (LicenceTests checks the
        /// same text), so seeing it means a resumed job reached the engine.
        /// </summary>
        private const string LicenceStop = "Lisans doğrulanamadığı için yedekleme işlemi durduruldu.";

        /// <summary>
        /// xUnit creates a new instance for each test, so this clears values that earlier tests
        /// left in the shared Settings and each test starts with no saved days or databases unless
        /// it sets them.
        /// </summary>
        public Form1Tests()
        {
            var s = Properties.Settings.Default;
            s.SqlInstance = "";
            s.EmailNotificationEnabled = false;
            s.SelectedDays = "";
            s.SelectedDatabases = "";
        }

        /// <summary>
        /// The answerer is created before WithForm1 builds the form, so dialogs that open during
        /// startup are answered too. The list reference is kept, so it can still be read after the
        /// answerer is disposed. If the condition never holds, the failure message lists every text
        /// seen.
        /// </summary>
        private static List<string> LoadForm1(Func<Form, string, DialogResult?> answer, Func<Form1, List<string>, bool> until)
        {
            List<string> messages = null;
            Ui.Run(() =>
            {
                using (var answerer = new Ui.DialogAnswerer(answer))
                {
                    messages = answerer.Messages;
                    WithForm1(form1 => Assert.True(Ui.RunUntil(form1, () => until(form1, answerer.Messages)), "Form1 did not get there: " + string.Join(" | ", answerer.Messages)));
                }
            });
            return messages;
        }

        [Fact]
        public void Restart_WithSavedSchedule_StartsTimer_UnderLicenceRefusal()
        {
            Properties.Settings.Default.SelectedDays = "Pazartesi,Cuma";
            Properties.Settings.Default.SelectedDatabases = "DB1,DB2";
            string title = null, disk = null;

            // Every dialog gets a null answer, which makes DialogAnswerer press OK on message
            // boxes; the form runs until backupTimer is on and the disk label has text.
            LoadForm1((form, text) => null, (form1, messages) =>
            {
                var timer = Field<Timer>(form1, "backupTimer");
                title = form1.Text;
                disk = Field<Label>(form1, "labelDiskInfo").Text;
                return timer != null && timer.Enabled && disk.Length > 0;
            });

            Assert.EndsWith("(LİSANS DOĞRULANAMADI)", title);
            Assert.Contains("Boş Alan", disk);
        }

        [Fact]
        public void Resume_Yes_RunsEngineForSavedJob_No_ClearsState()
        {
            // The state is saved before Form1 is built, so startup finds an unfinished job.
            var state = new BackupState { JobId = "job-1", StartTime = DateTime.Now, TargetDatabases = new List<string> { "DB1" }, CurrentStep = "Backup" };
            BackupStateManager.SaveState(state);
            string log = LicenceTests.LogFile();
            // The log file's current length marks where this test's output begins; NewLog returns
            // only the text after it.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;

            List<string> messages = LoadForm1(
                (form, text) => text != null && text.StartsWith("Tamamlanmamış bir yedekleme") ? DialogResult.Yes : (DialogResult?)null,
                (form1, seen) => seen.Contains(LicenceStop));

            Assert.Contains(messages, m => m.StartsWith("Tamamlanmamış bir yedekleme"));
            Assert.Contains("Kaldığı yerden devam ettiriliyor: İşlem ID: job-1", LicenceTests.NewLog(log, start));
            // The licence stop leaves the state file in place.
            Assert.True(File.Exists(StatePath));

            // The state file from the first run is still there, because TestBase restores files
            // only at Dispose. This run answers No and waits for the missing-licence message;
            // afterwards LoadState must return null, so No cleared the saved job.
            LoadForm1(
                (form, text) => text != null && text.StartsWith("Tamamlanmamış bir yedekleme") ? DialogResult.No : (DialogResult?)null,
                (form1, seen) => seen.Contains("Geçerli bir lisans bulunamadı!"));
            Assert.Null(BackupStateManager.LoadState());
        }
    }
}
