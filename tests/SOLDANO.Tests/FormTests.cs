/*
 * Drives the app's dialogs directly: settings, network credentials, the folder list and the group
 * selector reached through Form1, the archive list and the restore password gate. All UI work goes
 * through Ui.Run on one STA thread. Modal windows are handled by a Ui.DialogAnswerer handler that
 * fills in the child form and returns its result. Private handlers and fields of Form1 are reached
 * by reflection through Call and Field. Results are checked in config.json through
 * ConfigManager.Load or in Properties.Settings.Default, and the archive tests build real zips with
 * BackupEngine.AddFileToZipSafe in temp folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using SOLDANO;
using Xunit;

namespace SOLDANO.Tests
{
    public class FormTests : TestBase
    {
        [Fact]
        public void FormSettings_OkReachesConfigJson_CancelChangesNothing()
        {
            Ui.Run(() =>
            {
                using (var form = new FormSettings())
                {
                    // Show raises the form's Load event before any field is edited.
                    form.Show();
                    // The Controls indexer finds a control by Name among the form's direct
                    // children only.
                    form.Controls["txtSqlInstance"].Text = @"SRV\SQL2019";
                    form.Controls["txtZipPassword"].Text = "gizli";
                    form.Controls["txtRecipientEmail"].Text = "it@acme.test";
                    ((CheckBox)form.Controls["chkOnlyLocalBackup"]).Checked = true;
                    ((Button)form.Controls["btnSave"]).PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }

                // Reading the values back through ConfigManager.Load shows that Save writes
                // through to config.json, not only to Settings.
                AppConfig config = ConfigManager.Load();
                Assert.Equal(@"SRV\SQL2019", config.Database.SqlInstance);
                Assert.Equal("gizli", config.Storage.ZipPassword);
                Assert.Equal("it@acme.test", config.Notification.RecipientEmail);
                Assert.True(config.Cloud.OnlyLocalBackup);

                using (var form = new FormSettings())
                {
                    form.Show();
                    form.Controls["txtSqlInstance"].Text = "other";
                    ((Button)form.Controls["btnCancel"]).PerformClick();
                }
                // The value typed before Cancel must not reach Settings; the earlier saved value
                // is still there.
                Assert.Equal(@"SRV\SQL2019", Properties.Settings.Default.SqlInstance);
            });
        }

        [Fact]
        public void NetworkCredentials_SaveKeepsPasswordProtected_CancelChangesNothing()
        {
            Ui.Run(() =>
            {
                using (var form = new NetworkCredentialsForm())
                {
                    form.Show();
                    form.Controls["txtNetworkUsername"].Text = "yedek";
                    form.Controls["txtNetworkPassword"].Text = "AgSifresi1";
                    form.Controls["txtNetworkPath"].Text = @"\\nas\yedek";
                    ((Button)form.Controls["btnSave"]).PerformClick();
                }
                Assert.Equal("yedek", Properties.Settings.Default.NetworkUsername);
                // The stored password differs from what was typed, yet the reopened form shows the
                // typed text again, so the stored form can be turned back into it.
                Assert.NotEqual("AgSifresi1", Properties.Settings.Default.NetworkPassword);

                using (var form = new NetworkCredentialsForm())
                {
                    form.Show();
                    Assert.Equal("AgSifresi1", form.Controls["txtNetworkPassword"].Text);
                    form.Controls["txtNetworkUsername"].Text = "baska";
                    form.Controls["txtNetworkPath"].Text = @"\\other";
                    ((Button)form.Controls["btnCancel"]).PerformClick();
                }
                Assert.Equal("yedek", Properties.Settings.Default.NetworkUsername);
                // Cancel leaves both the user name and the path as they were saved.
                Assert.Equal(@"\\nas\yedek", Properties.Settings.Default.NetworkPath);
            });
        }

        [Fact]
        public void ExtraFolders_FromForm5_ReachConfigJson_AndSurviveRestart()
        {
            Ui.Run(() =>
            {
                WithForm1(form1 =>
                {
                    // The handler deals only with Form5; it returns null for every other window,
                    // so message boxes get OK.
                    using (new Ui.DialogAnswerer((form, text) =>
                    {
                        if (!(form is Form5 form5)) return null;
                        var list = (ListBox)form5.Controls["listBoxFolders"];
                        // Index 1 is "/data/b", so Remove leaves a and c, and OK accepts the list.
                        list.Items.AddRange(new object[] { "/data/a", "/data/b", "/data/c" });
                        list.SelectedIndex = 1;
                        ((Button)form5.Controls["btnRemove"]).PerformClick();
                        return DialogResult.OK;
                    }))
                    {
                        // The private click handler opens Form5 modally; the answerer's timer
                        // still ticks inside that modal loop, so it can handle Form5.
                        Call(form1, "btnAddFolder_Click", null, EventArgs.Empty);
                    }
                });

                Assert.Equal(new[] { "/data/a", "/data/c" }, ConfigManager.Load().Storage.ExtraFolders);

                // A second Form1 plays the part of a restart; LoadExtraFolders must read the saved
                // list back into its private field.
                WithForm1(restarted =>
                {
                    Call(restarted, "LoadExtraFolders");
                    Assert.Equal(new[] { "/data/a", "/data/c" }, Field<List<string>>(restarted, "extraFolders"));
                });
            });
        }

        [Fact]
        public void GroupSelector_TicksChosenGroup_WithTwoYearFilter()
        {
            // The database names are built from the current year, so the two-year filter keeps the
            // same items whatever year the test runs in.
            int year = DateTime.Now.Year;
            Ui.Run(() =>
            {
                WithForm1(form1 =>
                {
                    var databases = Field<CheckedListBox>(form1, "checkedListBoxDatabases");
                    // With the current year Y, the expected groups are the two name prefixes plus
                    // SOLO, which has no suffix. Trailing text such as "[Son: ...]" and a T after
                    // the year do not change the group.
                    databases.Items.AddRange(new object[]
                    {
                        "ACME_LTD_2019   [Son: Yedek Yok]", $"ACME_LTD_{year - 1}T", $"ACME_LTD_{year}", "ACME_LTD_GENEL", $"OTHER_{year}", "SOLO"
                    });
                    using (new Ui.DialogAnswerer((form, text) =>
                    {
                        if (!(form is FormGroupSelector selector)) return null;
                        var groups = (CheckedListBox)selector.Controls["checkedListBoxGroups"];
                        // The groups must be listed in this order.
                        Assert.Equal(new object[] { "ACME_LTD", "OTHER", "SOLO" }, groups.Items.Cast<object>().ToArray());
                        groups.SetItemChecked(0, true);
                        ((CheckBox)selector.Controls["chkLast2Years"]).Checked = true;
                        return DialogResult.OK;
                    }))
                    {
                        Call(form1, "btnGroupSelect_Click", null, EventArgs.Empty);
                    }

                    bool[] ticked = Enumerable.Range(0, databases.Items.Count).Select(databases.GetItemChecked).ToArray();
                    // For the first group with the filter on, the ticked items are Y−1 with T, Y
                    // and GENEL; 2019 falls outside two years, and the other groups are not
                    // ticked.
                    Assert.Equal(new[] { false, true, true, true, false, false }, ticked);
                });
            });
        }

        [Fact]
        public void Form2_ListsArchivesNewestFirst_AndPreselectsTarget()
        {
            string backupDir = NewTempFolder();
            string uck = Path.Combine(backupDir, "x.uck");
            File.WriteAllText(uck, "backup");
            // The archives sit in timestamped subfolders; the third one, whose name carries
            // EkKlasorler, is not among the expected results.
            string older = Path.Combine(backupDir, "01.03.2024_14.05", "acme_Stok_20240301_14_05.zip");
            string newer = Path.Combine(backupDir, "02.03.2024_14.05", "acme_Muhasebe_20240302_14_05.zip");
            string extra = Path.Combine(backupDir, "02.03.2024_14.05", "acme_EkKlasorler_20240302_14_05.zip");
            foreach (string zip in new[] { older, newer, extra })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(zip));
                BackupEngine.AddFileToZipSafe(zip, uck, "Genel/x.uck", null);
            }
            // Moving the older archive's write time back a day makes the order certain: newest
            // first.
            File.SetLastWriteTime(older, DateTime.Now.AddDays(-1));

            Assert.Equal(new[] { newer, older }, Form2.FindBackupArchives(backupDir));

            Properties.Settings.Default.BackupDirectory = backupDir;
            Properties.Settings.Default.MinioBucketName = "acme";
            // Two saved databases give the combo two items. The expected selection is Muhasebe,
            // the name inside the newest archive's file name.
            Properties.Settings.Default.SavedDatabaseList = "Stok,Muhasebe";
            Ui.Run(() =>
            {
                using (var form2 = new Form2("srv", "sa", "pw"))
                {
                    form2.Show();
                    Assert.Equal(2, ((ListBox)form2.Controls["listBoxArchives"]).Items.Count);
                    var target = (ComboBox)form2.Controls["comboBoxTarget"];
                    Assert.Equal("Muhasebe", target.Text);
                    Assert.Equal(2, target.Items.Count);
                }
            });
            Directory.Delete(backupDir, true);
        }

        [Fact]
        public void RestoreScreen_OpensOnlyWithConfiguredPassword()
        {
            bool restoreOpened = false;
            List<string> messages = null;
            // Form2 opening is recorded and cancelled. A window with a TextBox and no message text
            // is the password prompt and gets 12345. Message boxes return null here, so they get
            // OK.
            Func<Form, string, DialogResult?> answer = (form, text) =>
            {
                if (form is Form2) { restoreOpened = true; return DialogResult.Cancel; }
                TextBox input = form.Controls.OfType<TextBox>().FirstOrDefault();
                if (text != null || input == null) return null;
                input.Text = "12345";
                return DialogResult.OK;
            };
            Ui.Run(() => WithForm1(form1 =>
            {
                using (var answerer = new Ui.DialogAnswerer(answer))
                {
                    messages = answerer.Messages;
                    // With no password configured, clicking must show the setup message and keep
                    // Form2 closed.
                    Properties.Settings.Default.Password = "";
                    Call(form1, "btnRestoreScreen_Click", null, EventArgs.Empty);
                    Assert.False(restoreOpened);

                    // Now the prompt's 12345 matches the configured password, so Form2 opens.
                    Properties.Settings.Default.Password = "12345";
                    Call(form1, "btnRestoreScreen_Click", null, EventArgs.Empty);
                    Assert.True(restoreOpened);
                }
            }));
            // The message list is checked after Ui.Run returns; the kept reference stays readable.
            Assert.Contains("Geri yükleme için önce Ayarlar'dan bir şifre tanımlayın.", messages);
        }

        [Fact]
        public void Form2_ExtractsUck_WithAndWithoutZipPassword()
        {
            string dir = NewTempFolder();
            string uck = Path.Combine(dir, "Muhasebe_20240301_14_05.uck");
            File.WriteAllText(uck, "full backup bytes");

            string plain = Path.Combine(dir, "plain.zip");
            BackupEngine.AddFileToZipSafe(plain, uck, "Genel/Muhasebe_20240301_14_05.uck", null);
            // The plain archive is extracted with an empty password, and the returned path leads
            // to the original bytes.
            Assert.Equal("full backup bytes", File.ReadAllText(Form2.ExtractBackupFile(plain, Path.Combine(dir, "out1"), "")));

            string locked = Path.Combine(dir, "locked.zip");
            BackupEngine.AddFileToZipSafe(locked, uck, "Genel/Muhasebe_20240301_14_05.uck", "s3cret");
            Assert.Equal("full backup bytes", File.ReadAllText(Form2.ExtractBackupFile(locked, Path.Combine(dir, "out2"), "s3cret")));
            // ThrowsAny also accepts exceptions derived from ZipException; each extraction uses
            // its own output folder so that earlier files do not mix in.
            Assert.ThrowsAny<ZipException>(() => Form2.ExtractBackupFile(locked, Path.Combine(dir, "out3"), "wrong"));
            Directory.Delete(dir, true);
        }
    }
}
