using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SOLDANO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLDANO.Tests
{
    /// <summary>
    /// Points the licence API and the ping at this machine before any test code runs, and keeps
    /// the shared files (config.json, extra folders, backup state) as they were before the test.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        public const string ApiUrl = "http://127.0.0.1:5099";

        private static readonly string StateFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvatro Backup", "backup_state.json");
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        static TestBase()
        {
            Environment.SetEnvironmentVariable("SOLDANO_API_URL", ApiUrl);
            Environment.SetEnvironmentVariable("SOLDANO_PING_HOST", "127.0.0.1");
        }

        protected TestBase()
        {
            foreach (string file in new[] { ConfigManager.ConfigFilePath, ConfigManager.ExtraFoldersFilePath, StateFile })
            {
                saved[file] = File.Exists(file) ? File.ReadAllText(file) : null;
                if (File.Exists(file)) File.Delete(file);
            }
        }

        public void Dispose()
        {
            foreach (var entry in saved)
            {
                if (entry.Value == null) { if (File.Exists(entry.Key)) File.Delete(entry.Key); }
                else File.WriteAllText(entry.Key, entry.Value);
            }
        }

        protected static string StatePath => StateFile;

        protected static string NewTempFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "soldano-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        protected static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// A Form1 whose tray icon goes with it, so no icon is left to Mono's finalizer.
        /// </summary>
        protected static void WithForm1(Action<Form1> body)
        {
            var form1 = new Form1();
            try { body(form1); }
            finally
            {
                Field<NotifyIcon>(form1, "trayIcon").Dispose();
                form1.Dispose();
            }
        }

        protected static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
        }
    }

    /// <summary>
    /// Runs WinForms code on one STA thread kept for the whole run (Mono's WinForms marshals
    /// async continuations to the first UI thread), and answers every dialog that opens
    /// meanwhile, so no test waits for a person.
    /// </summary>
    public static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            var thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(90)))
                throw new TimeoutException("UI test did not finish");
            if (error != null) throw new Exception("UI test failed: " + error.Message, error);
        }

        /// <summary>
        /// Runs the form in its own message loop, as Program.Main does, until the condition holds
        /// or the time runs out; returns whether it held.
        /// </summary>
        public static bool RunUntil(Form form, Func<bool> condition, int seconds = 40)
        {
            int heldTicks = 0;
            DateTime end = DateTime.Now.AddSeconds(seconds);
            using (var poll = new System.Windows.Forms.Timer { Interval = 100 })
            {
                poll.Tick += (s, e) =>
                {
                    // Leaves only when no dialog has been open for three ticks, so that no modal
                    // loop is still unwinding.
                    heldTicks = condition() && Application.OpenForms.Count == 1 ? heldTicks + 1 : 0;
                    if (heldTicks < 3 && DateTime.Now < end) return;
                    poll.Stop();
                    Application.ExitThread();
                };
                poll.Start();
                Application.Run(form);
            }
            return heldTicks >= 3;
        }

        /// <summary>
        /// Every 100 ms, hands each newly opened form to the handler. Message boxes are recorded
        /// in Messages and answered with the handler's result (OK when it gives none).
        /// </summary>
        public sealed class DialogAnswerer : IDisposable
        {
            private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            private readonly HashSet<Form> seen = new HashSet<Form>();
            public readonly List<string> Messages = new List<string>();

            public DialogAnswerer(Func<Form, string, DialogResult?> handler)
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Visible || !seen.Add(form)) continue;
                        var textField = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        string text = textField?.GetValue(form) as string;
                        if (text != null) Messages.Add(text);
                        DialogResult? answer = handler(form, text);
                        if (answer.HasValue) form.DialogResult = answer.Value;
                        else if (text != null) form.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
            }

            public void Dispose() => timer.Dispose();
        }
    }
}
