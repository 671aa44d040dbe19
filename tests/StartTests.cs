/*
 * Checks what the main window does at start and at exit: the definitions it lists and selects, its
 * title and version label, and the View menu's pane and sorting. It also checks the state saved on
 * Exit and restored by a later start, and how a second launch hands over to the running one. Most
 * tests build LonWorksInterfaces directly in this domain. The saved-state test runs both halves
 * through AtProgramStart in separate application domains, so that Settings.Default is saved and
 * reread under the program's own configuration, with results passed back as domain data.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel.Properties;
using Xunit;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// The start, the View menu, Exit and a second start.
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            TestEnv.Init();
        }

        private static MenuItem Menu(LonWorksInterfaces form, string name)
        {
            return TestEnv.Field<MenuItem>(form, name);
        }

        private static string[] Names(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        [Fact]
        public void StartListsTheDefinitionsAndSelectsTheLastOne()
        {
            // Two definitions are created and the second is stored as the selection to restore;
            // finally deletes both even when an assertion fails.
            RniDataConfig.Create("X.Default.StartA", RniInterfaceType.RNI_INTERFACE_L5);
            RniDataConfig.Create("X.Default.StartB", RniInterfaceType.RNI_INTERFACE_PA);
            Settings.Default.SelectedInterface = "X.Default.StartB";
            try
            {
                using (var form = new LonWorksInterfaces())
                {
                    form.Show();
                    var pane = TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane");
                    string[] names = Names(pane.interfacesList);

                    // The title gains the Administrator suffix only when UacSecurity.IsAdmin is
                    // true.
                    Assert.Equal("LonWorks Interfaces" + (UacSecurity.IsAdmin ? " (Administrator)" : ""), form.Text);
                    Assert.Contains("X.Default.StartA", names);
                    Assert.Equal("X.Default.StartB", pane.interfacesList.SelectedItems[0].Text);
                    Assert.IsType<RniBaseProperties>(pane.propertiesFormControl1.propertyGrid.SelectedObject);
                    Assert.Equal("Version 1.00.000 (LNS 4.00)",
                        TestEnv.Field<ToolStripStatusLabel>(form, "openLdvVersionToolStripStatusLabel").Text);
                }
            }
            finally
            {
                DevInterfaceDataConfig.DeleteDeviceKey("X.Default.StartA");
                DevInterfaceDataConfig.DeleteDeviceKey("X.Default.StartB");
            }
        }

        [Fact]
        public void ViewMenuTogglesThePaneAndArrangesTheList()
        {
            // Both flags are reset first, so the list starts sorted by type and without detached
            // interfaces, whatever an earlier test saved.
            Settings.Default.SortByName = false;
            Settings.Default.ShowDetached = false;
            using (var form = new LonWorksInterfaces())
            {
                form.Show();
                var split = TestEnv.Field<SplitContainer>(form, "splitContainer");
                Assert.True(split.Panel2Collapsed);
                Menu(form, "menuShowDiagnosticWindow").PerformClick();
                Assert.False(split.Panel2Collapsed);

                // By name LON1 (the card) comes first; by type the USB and U60 interfaces come before it.
                var list = TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").interfacesList;
                Menu(form, "menuSortByName").PerformClick();
                Assert.Equal(new[] { "LON1", "LON11", "LON12", "LON14" }, Names(list));
                Menu(form, "menuSortByType").PerformClick();
                Assert.Equal(new[] { "LON11", "LON12", "LON14", "LON1" }, Names(list));
            }
        }

        /// <summary>
        /// Runs step in a domain of its own whose entry assembly is the program, as at a start, so
        /// that the settings are read and saved under the program's own configuration. Main returns
        /// at once there, since this domain holds the panel's mutex. Returns what step left in the
        /// domain's data "result". The domain stays loaded: under Mono, unloading a domain that ran
        /// Windows Forms ends the test process.
        /// </summary>
        private static string[] AtProgramStart(CrossAppDomainDelegate step)
        {
            // The program's assembly path, used both as the assembly to run and as the base name
            // of its .config file.
            string exe = typeof(LonWorksInterfaces).Assembly.Location;
            AppDomain domain = AppDomain.CreateDomain("LonWorksInterfaces", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = exe + ".config"
            });
            using (new Mutex(true, App.MutexName))
                domain.ExecuteAssembly(exe);
            // DoCallBack runs step inside the new domain; step can only hand results back through
            // SetData, since its objects stay in that domain.
            domain.DoCallBack(step);
            return (string[]) domain.GetData("result");
        }

        private static void ArrangeAndClose()
        {
            Settings.Default.FirstInvocation = false;
            using (var form = new LonWorksInterfaces())
            {
                form.Show();
                form.Location = new Point(33, 44);
                form.Size = new Size(700, 520);
                var pane = TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane");
                // Each value arranged here is read back by StartAgain and matched in the same
                // order in ClosingSavesTheWindowStateForTheNextStart.
                pane.interfacesList.Items["LON14"].Selected = true;
                pane.interfacesList.Width = 260;
                Menu(form, "menuShowDiagnosticWindow").PerformClick();
                TestEnv.Field<SplitContainer>(form, "splitContainer").SplitterDistance = 250;
                Menu(form, "menuShowDetached").Checked = true;
                Menu(form, "menuSortByName").PerformClick();
                Settings.Default.SkipWarningOnRemove = true;
                // Exit closes the window while the arranged state is still in place.
                Menu(form, "menuExit").PerformClick();
            }
        }

        private static void StartAgain()
        {
            using (var form = new LonWorksInterfaces())
            {
                form.Show();
                var pane = TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane");
                // The pane is shown again before SplitterDistance is read, matching the layout in
                // which it was set before Exit.
                Menu(form, "menuShowDiagnosticWindow").PerformClick();
                // Only strings are returned, so the array crosses the domain boundary; Point and
                // Size format as {X=33,Y=44} and {Width=700, Height=520}.
                AppDomain.CurrentDomain.SetData("result", new[]
                {
                    form.Location + " " + form.Size, pane.interfacesList.SelectedItems[0].Text,
                    pane.interfacesList.Width.ToString(),
                    TestEnv.Field<SplitContainer>(form, "splitContainer").SplitterDistance.ToString(),
                    Menu(form, "menuShowDetached").Checked + " " + Menu(form, "menuSortByName").Checked,
                    Settings.Default.SkipWarningOnRemove.ToString()
                });
            }
        }

        [Fact]
        public void ClosingSavesTheWindowStateForTheNextStart()
        {
            AtProgramStart(ArrangeAndClose);
            Assert.Equal(new[] { "{X=33,Y=44} {Width=700, Height=520}", "LON14", "260", "250", "True True", "True" },
                AtProgramStart(StartAgain));
        }

        [Fact]
        public void SecondStartRaisesTheRunningWindow()
        {
            // With the mutex held here, Main acts as a second launch and posts WM_SHOWME to
            // 0xffff, the broadcast handle, instead of opening a window.
            using (var running = new Mutex(true, App.MutexName))
            {
                App.Main();
                Assert.StartsWith(string.Format("PostMessage(0xffff, 0x{0:x}, ", App.WM_SHOWME), TestEnv.LastUser32Call);
            }

            using (var form = new LonWorksInterfaces())
            {
                form.Show();
                // The running side: a minimized window that receives WM_SHOWME is restored to
                // Normal.
                form.WindowState = FormWindowState.Minimized;
                var message = Message.Create(form.Handle, App.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                typeof(LonWorksInterfaces).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { message });
                Assert.Equal(FormWindowState.Normal, form.WindowState);
            }
        }
    }
}
