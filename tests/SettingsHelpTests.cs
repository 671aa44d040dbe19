/*
 * Tests the Options, SNTP Client and About menu commands of the main window. Each test opens the
 * window and registers a TestEnv.OnNextDialog handler that reads and edits the dialog's controls
 * and presses a button. It then clicks the menu item and checks the registry, Settings.Default and
 * the messages TestEnv records. Options live under GeneralSettingsForm.LDVX_LONBASE_KEY as L7Pages
 * and NameIndex, and time servers as a multi-string under SntpClientConfigForm.SNTP_CLIENT_KEY.
 * Each test undoes its changes in a finally block, because the registry and settings are shared by
 * all tests.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel.Properties;
using Microsoft.Win32;
using Xunit;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// The Settings menu (Options, SNTP Client) and the Help menu's About.
    /// </summary>
    public class SettingsHelpTests
    {
        /// <summary>
        /// The server list the tests expect to find before they change it, and the list written
        /// back afterwards.
        /// </summary>
        private static readonly string[] SeedServers = { "pool.ntp.org", "time.nist.gov" };

        /// <summary>
        /// Returns the last call the about library logged, as a pointer to an ANSI string.
        /// </summary>
        [DllImport("efc90dyn.dll", EntryPoint = "StubLastCall")]
        private static extern IntPtr AboutLastCall();

        // Mono's own config maps "gdi32.dll" to libgdiplus; only the program's config maps it to
        // the stand-in, so the test names the stand-in's file.
        [DllImport("libgdi32.so", EntryPoint = "StubLastCall")]
        private static extern IntPtr GdiLastCall();

        public SettingsHelpTests()
        {
            // xUnit builds one instance per test, so the environment is reset before every test.
            TestEnv.Init();
        }

        private static void Click(Form form, string menuItem)
        {
            TestEnv.Field<MenuItem>(form, menuItem).PerformClick();
        }

        private static RegistryKey DriverParameters()
        {
            // Opened writable so the tests can set and delete values; callers dispose the key.
            return Registry.LocalMachine.OpenSubKey(GeneralSettingsForm.LDVX_LONBASE_KEY, true);
        }

        private static string[] StoredServers()
        {
            // The cast expects a MultiString value, the kind the cleanup in
            // SntpClientShowsAndStoresTimeServers writes back.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SntpClientConfigForm.SNTP_CLIENT_KEY))
                return (string[]) key.GetValue(SntpClientConfigForm.SERVERS_VALUE);
        }

        private static void ClearDriverParameters()
        {
            using (RegistryKey key = DriverParameters())
            {
                // The false argument ignores values that are absent; with both cleared the dialog
                // shows its defaults, checked below as 6 pages and name index 0.
                key.DeleteValue("L7Pages", false);
                key.DeleteValue("NameIndex", false);
            }
        }

        [Fact]
        public void OptionsShowsDefaultsAndOkWritesDriverParametersAndSetting()
        {
            ClearDriverParameters();
            // Saved so finally can restore it; the check box is then set to the opposite value, so
            // the change is visible whichever value was stored.
            bool skip = Settings.Default.SkipWarningOnRemove;
            var f = new LonWorksInterfaces();
            f.Show();
            try
            {
                // Written inside the handler and read after the click, so they hold what the
                // dialog showed before the edits.
                decimal pages = 0;
                int nameIndex = -1;
                TestEnv.OnNextDialog<GeneralSettingsForm>(d =>
                {
                    pages = TestEnv.Field<NumericUpDown>(d, "spinUplinkBuffering").Value;
                    nameIndex = TestEnv.Field<ComboBox>(d, "cmbNumBase").SelectedIndex;
                    TestEnv.Field<NumericUpDown>(d, "spinUplinkBuffering").Value = 12;
                    TestEnv.Field<ComboBox>(d, "cmbNumBase").SelectedIndex = 2;
                    TestEnv.Field<CheckBox>(d, "chkSkipWarningonDelete").Checked = !skip;
                    TestEnv.Field<Button>(d, "btnOK").PerformClick();
                });
                int messages = TestEnv.Messages.Count;
                Click(f, "menuCustomize");

                Assert.Equal(6, pages);
                Assert.Equal(0, nameIndex);
                using (RegistryKey key = DriverParameters())
                {
                    Assert.Equal(12, key.GetValue("L7Pages"));
                    Assert.Equal(2, key.GetValue("NameIndex"));
                }
                // Changing the name base from 0 to 2 asks for a reboot, in exactly one message.
                Assert.Contains("re-boot", TestEnv.Messages.Skip(messages).Single());
                Assert.Equal(!skip, Settings.Default.SkipWarningOnRemove);

                // The next start names the first card after the new name base.
                using (var next = new LonWorksInterfaces())
                {
                    next.Show();
                    var pane = TestEnv.Field<LonWorksInterfacesPane>(next, "lonWorksInterfacesPane");
                    // With NameIndex 2 stored, a new window lists the first card as LON3 instead
                    // of LON1.
                    Assert.True(pane.interfacesList.Items.ContainsKey("LON3"));
                }
            }
            finally
            {
                // Restores the setting and removes both values even when an assertion fails.
                Settings.Default.SkipWarningOnRemove = skip;
                ClearDriverParameters();
                f.Dispose();
            }
        }

        [Fact]
        public void OptionsCancelWritesNothingAndUnchangedNameBaseNeedsNoReboot()
        {
            var f = new LonWorksInterfaces();
            f.Show();
            try
            {
                using (RegistryKey key = DriverParameters())
                {
                    // Written before the menu click, so the dialog opens showing them; name index
                    // 4 is checked below.
                    key.SetValue("L7Pages", 20, RegistryValueKind.DWord);
                    key.SetValue("NameIndex", 4, RegistryValueKind.DWord);
                }
                int nameIndex = -1;
                TestEnv.OnNextDialog<GeneralSettingsForm>(d =>
                {
                    nameIndex = TestEnv.Field<ComboBox>(d, "cmbNumBase").SelectedIndex;
                    TestEnv.Field<NumericUpDown>(d, "spinUplinkBuffering").Value = 30;
                    TestEnv.Field<ComboBox>(d, "cmbNumBase").SelectedIndex = 1;
                    // Cancel discards the edits of 30 pages and name index 1; the stored 20 and 4
                    // are asserted next.
                    TestEnv.Field<Button>(d, "btnCancel").PerformClick();
                });
                Click(f, "menuCustomize");
                Assert.Equal(4, nameIndex);
                using (RegistryKey key = DriverParameters())
                {
                    Assert.Equal(20, key.GetValue("L7Pages"));
                    Assert.Equal(4, key.GetValue("NameIndex"));
                }

                // Only the pages change here. Because the name base stays 4, OK stores 8 pages
                // without a reboot message.
                TestEnv.OnNextDialog<GeneralSettingsForm>(d =>
                {
                    TestEnv.Field<NumericUpDown>(d, "spinUplinkBuffering").Value = 8;
                    TestEnv.Field<Button>(d, "btnOK").PerformClick();
                });
                int messages = TestEnv.Messages.Count;
                Click(f, "menuCustomize");
                Assert.Equal(messages, TestEnv.Messages.Count);
                using (RegistryKey key = DriverParameters())
                    Assert.Equal(8, key.GetValue("L7Pages"));
            }
            finally
            {
                ClearDriverParameters();
                f.Dispose();
            }
        }

        [Fact]
        public void SntpClientShowsAndStoresTimeServers()
        {
            var f = new LonWorksInterfaces();
            f.Show();
            try
            {
                Assert.True(TestEnv.Field<MenuItem>(f, "menuSntpClient").Visible);
                string[] shown = null;
                TestEnv.OnNextDialog<SntpClientConfigForm>(d =>
                {
                    var servers = TestEnv.Field<TextBox>(d, "txtServers");
                    shown = servers.Lines;
                    // On OK the lines are trimmed and empty lines are dropped, so these four lines
                    // are stored as three.
                    servers.Lines = new[] { " ntp1.site.test ", "", "::1", "TIME_SRV" };
                    TestEnv.Field<Button>(d, "btnOK").PerformClick();
                });
                Click(f, "menuSntpClient");
                Assert.Equal(SeedServers, shown);
                Assert.Equal(new[] { "ntp1.site.test", "::1", "TIME_SRV" }, StoredServers());
            }
            finally
            {
                // Writes the seed list back as a MultiString, the same kind StoredServers reads,
                // so later tests find it unchanged.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SntpClientConfigForm.SNTP_CLIENT_KEY, true))
                    key.SetValue(SntpClientConfigForm.SERVERS_VALUE, SeedServers, RegistryValueKind.MultiString);
                f.Dispose();
            }
        }

        [Fact]
        public void SntpClientRefusesInvalidServerAndCancelLeavesServers()
        {
            var f = new LonWorksInterfaces();
            f.Show();
            try
            {
                bool stayedOpen = false;
                int messages = TestEnv.Messages.Count;
                TestEnv.OnNextDialog<SntpClientConfigForm>(d =>
                {
                    // An entry containing a space is refused: OK leaves the dialog visible with no
                    // result, which is recorded before Cancel closes it.
                    TestEnv.Field<TextBox>(d, "txtServers").Lines = new[] { "ntp1.site.test", "bad host" };
                    TestEnv.Field<Button>(d, "btnOK").PerformClick();
                    stayedOpen = d.Visible && d.DialogResult == DialogResult.None;
                    TestEnv.Field<Button>(d, "btnCancel").PerformClick();
                });
                Click(f, "menuSntpClient");
                Assert.True(stayedOpen);
                // Exactly one message names the refused entry, and the stored list stays the seed
                // list.
                Assert.Contains("bad host", TestEnv.Messages.Skip(messages).Single());
                Assert.Equal(SeedServers, StoredServers());
            }
            finally
            {
                f.Dispose();
            }
        }

        [Fact]
        public void AboutHandsTheBitmapToTheAboutDialogThenDeletesIt()
        {
            var f = new LonWorksInterfaces();
            f.Show();
            try
            {
                int messages = TestEnv.Messages.Count;
                Click(f, "menuAbout");
                // The About path adds no message when it succeeds.
                Assert.Equal(messages, TestEnv.Messages.Count);

                string about = Marshal.PtrToStringAnsi(AboutLastCall());
                // Group 1 captures the executable path and group 2 the first hex handle, the
                // bitmap passed to the dialog.
                Match call = Regex.Match(about,
                    @"^GarmetecAboutDialogEx3\((.*), (0x[0-9a-f]+), , , 0x80, 14, (0x[0-9a-f]+)\)$");
                Assert.True(call.Success, about);
                Assert.Equal(Application.ExecutablePath, call.Groups[1].Value);
                // The last GDI call deletes that same handle, so the bitmap is freed once the
                // about call has returned.
                Assert.Equal("DeleteObject(" + call.Groups[2].Value + ")", Marshal.PtrToStringAnsi(GdiLastCall()));
            }
            finally
            {
                f.Dispose();
            }
        }
    }
}
