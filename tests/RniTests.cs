/*
 * Drives the main window's RNI and LonScanner features end to end, through its own controls and
 * the registry. Each test seeds definitions under HKLM with Define and opens the window with Open.
 * It registers dialog answers through TestEnv.OnNextDialog before clicking the menu item that
 * shows the dialog, then checks the list, the property grid, the registry values and the messages
 * TestEnv records. Private controls are reached by reflection through TestEnv.Field, and grid
 * properties through TypeDescriptor, the same path the PropertyGrid uses. Dispose removes each
 * device key and uplink entry whose name contains ".rnit", so test definitions carry the RniT
 * prefix.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel.Properties;
using Microsoft.Win32;
using Xunit;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// RNI and LonScanner interfaces through the main window.
    /// </summary>
    public class RniTests : IDisposable
    {
        /// <summary>
        /// Registry path under HKLM holding one subkey per device definition; Value and Dispose
        /// append a definition name to it.
        /// </summary>
        private const string Drivers = @"SOFTWARE\LonWorks\DeviceDrivers\";
        /// <summary>
        /// Profile key that DefineWithoutProfile creates only for the moment a definition is made
        /// under it, so the definition outlives its profile.
        /// </summary>
        private const string Gone = @"SOFTWARE\LonWorks\xDriver\Profiles\Gone";
        /// <summary>
        /// Key whose value names are full definition names of uplink keys and whose data are
        /// downlink keys, as ChangingProfileOrDownlinkKeyRenames reads it.
        /// </summary>
        private const string Uplinks = @"SOFTWARE\LonWorks\xDriver\RNIs";

        /// <summary>
        /// xUnit builds a new instance for each test, so Init runs before every test and Dispose
        /// after it.
        /// </summary>
        public RniTests() => TestEnv.Init();

        /// <summary>Deletes what a test made: the definitions whose downlink key starts with RniT.</summary>
        public void Dispose()
        {
            // Turned back off because RemoveAsksUnlessToldNotToAndSelectsTheNeighbour turns it on,
            // and a later remove would then skip its question.
            Settings.Default.SkipWarningOnRemove = false;
            // The false argument makes the delete a no-op when the profile key is already absent,
            // which is the usual case after DefineWithoutProfile.
            Registry.LocalMachine.DeleteSubKey(Gone, false);
            // The match is case-insensitive on ".rnit", so it catches both RniTRename and the
            // upper-case RNITRENAMED a rename produces.
            using (RegistryKey drivers = Registry.LocalMachine.OpenSubKey(Drivers))
                foreach (string name in drivers.GetSubKeyNames().Where(key => key.ToLower().Contains(".rnit")))
                    DevInterfaceDataConfig.DeleteDeviceKey(name);
            // CreateSubKey opens the map and creates it when no test wrote one, so the loop below
            // always has a key to enumerate.
            using (RegistryKey map = Registry.LocalMachine.CreateSubKey(Uplinks))
                foreach (string entry in map.GetValueNames().Where(entry => entry.ToLower().Contains(".rnit")))
                    map.DeleteValue(entry);
        }

        /// <summary>
        /// Returns, as a pointer to an ANSI string, the last call the profile-properties library
        /// logged; it is read with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("LdvxProfileProperties.dll", EntryPoint = "StubLastCall")]
        private static extern IntPtr ProfileLastCall();

        /// <summary>The name of a definition of the seeded profile Default, as the registry names it.</summary>
        private static string Name(string key)
            => "X." + RniDataConfig.XDriverProfiles.First(profile => string.Compare(profile, "Default", true) == 0) + "." + key;

        /// <summary>
        /// Creates a definition of the given type and sets its address to rni-host, which the grid
        /// and registry assertions later expect. It returns the name so a call can go straight into
        /// Open. L5 is the default; the PA type is what later lists with the LonScanner image and
        /// port 1629.
        /// </summary>
        private static string Define(string name, RniInterfaceType type = RniInterfaceType.RNI_INTERFACE_L5)
        {
            RniDataConfig.Create(name, type).Address = "rni-host";
            return name;
        }

        /// <summary>A definition whose profile Gone no longer exists.</summary>
        private static string DefineWithoutProfile(string name)
        {
            // Order matters: the profile must exist while the definition is created and is deleted
            // right after, so on the next load the definition names a profile that is gone.
            Registry.LocalMachine.CreateSubKey(Gone).Close();
            Define(name, RniInterfaceType.RNI_INTERFACE_PA);
            Registry.LocalMachine.DeleteSubKey(Gone);
            return name;
        }

        /// <summary>
        /// Builds and shows the main window and optionally selects one definition by its item key,
        /// which is how the tests get that definition into the property grid.
        /// </summary>
        private static LonWorksInterfaces Open(string select = null)
        {
            var form = new LonWorksInterfaces();
            form.Show();
            if (select != null)
                List(form).Items[select].Selected = true;
            return form;
        }

        /// <summary>
        /// The list and the grid live in the pane, which is a private field of the window, so both
        /// are reached by reflection.
        /// </summary>
        private static ListView List(LonWorksInterfaces form)
            => Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").interfacesList;

        private static PropertyGrid Grid(LonWorksInterfaces form)
            => Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").propertiesFormControl1.propertyGrid;

        private static T Field<T>(object obj, string name)
            => TestEnv.Field<T>(obj, name);

        private static void Click(LonWorksInterfaces form, string menuItem)
            => Field<MenuItem>(form, menuItem).PerformClick();

        /// <summary>
        /// Properties are read and written through TypeDescriptor rather than directly, so the
        /// objects' own descriptors and setters run just as when the grid edits them.
        /// </summary>
        private static object Get(object obj, string property)
            => TypeDescriptor.GetProperties(obj)[property].GetValue(obj);

        private static void Set(object obj, string property, object value)
            => TypeDescriptor.GetProperties(obj)[property].SetValue(obj, value);

        /// <summary>
        /// Reads a raw registry value of one definition; an empty value name reads the key's
        /// default value, which holds the description.
        /// </summary>
        private static object Value(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Drivers + name))
                return key.GetValue(value);
        }

        /// <summary>Fills the AddXDriverForm with each downlink key and address and clicks OK.</summary>
        private static void AnswerAdd(params string[] keysAndAddresses)
        {
            // The handler must be registered before the click that opens the dialog. Arguments
            // come in pairs, key then address, and each pair is one OK press. A refused pair
            // leaves the dialog open, so the next pair is tried in the same dialog.
            TestEnv.OnNextDialog<AddXDriverForm>(form =>
            {
                for (int i = 0; i < keysAndAddresses.Length; i += 2)
                {
                    Field<TextBox>(form, "txtDownlinkKey").Text = keysAndAddresses[i];
                    Field<TextBox>(form, "txtAddress").Text = keysAndAddresses[i + 1];
                    Field<Button>(form, "btnOK").PerformClick();
                }
                // When every pair was refused the dialog is still open with no result, so Cancel
                // closes it and the menu click can return.
                if (form.DialogResult == DialogResult.None)
                    Field<Button>(form, "btnCancel").PerformClick();
            });
        }

        /// <summary>Sends a diagnostic message as the diagnostics DLL posts it to the window.</summary>
        private static void SendDiagnostic(LonWorksInterfaces form, int level, string text)
        {
            // COPYDATASTRUCT as the window reads it: int eLevel; int iLength; char* sString.
            IntPtr data = Marshal.AllocHGlobal(8 + IntPtr.Size);
            // The block written below is two 4-byte ints followed by a pointer at offset 8, so its
            // size is 8 plus the pointer size: 12 bytes in a 32-bit process, 16 in a 64-bit one.
            IntPtr str = Marshal.StringToHGlobalAnsi(text);
            Marshal.WriteInt32(data, 0, level);
            // The length field is the character count of text, e.g. 11 for "Ping passed".
            Marshal.WriteInt32(data, 4, text.Length);
            Marshal.WriteIntPtr(data, 8, str);
            // The block's address travels as LParam, with WParam zero, just as a posted
            // WM_COPYDATA carries it.
            Message message = Message.Create(form.Handle, LonWorksInterfaces.WM_COPYDATA, IntPtr.Zero, data);
            // WndProc is protected, so it is invoked through reflection, which handles the message
            // synchronously on this thread.
            typeof(LonWorksInterfaces).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { message });
            // Both blocks are freed only after WndProc has returned, so the window has finished
            // reading them by then.
            Marshal.FreeHGlobal(str);
            Marshal.FreeHGlobal(data);
        }

        [Fact]
        public void AddRniFromTheMenu()
        {
            string name = Name("RniTAdd");
            using (LonWorksInterfaces form = Open())
            {
                // Registered before the click so the add dialog the menu opens is answered with
                // one valid pair.
                AnswerAdd("RniTAdd", "rni-host");
                Click(form, "menuAddRni");

                ListViewItem item = List(form).SelectedItems[0];
                Assert.Equal(name, item.Text);
                Assert.Equal((int) LonWorksInterfaces.AppImage.RniInterface, item.ImageIndex);
                Assert.IsType<RniProperties>(Grid(form).SelectedObject);
                // The empty value name reads the description; the L5 definition stores port 1628,
                // against 1629 for the LonScanner added below.
                Assert.Equal(new object[] { (int) LdvDriverId.LDV_DRIVERID_ILON, "rni-host", 1628, RniDataConfig.DEFAULT_DESC_L5 },
                    new[] { "ClassID", "RemoteTcpAddress", "RemoteTcpPort", "" }.Select(value => Value(name, value)));
            }
        }

        [Fact]
        public void AddLonScannerFromTheWizard()
        {
            using (LonWorksInterfaces form = Open())
            {
                // Two dialogs follow each other: the wizard's handler presses the LonScanner
                // button, and the add dialog that then opens is answered by AnswerAdd. Both are
                // registered before the single menu click.
                TestEnv.OnNextDialog<AddInterfaceForm>(wizard => Field<Button>(wizard, "btnLonScanner").PerformClick());
                AnswerAdd("RniTScanner", "scanner-host");
                Click(form, "menuAddWizard");

                ListViewItem item = List(form).SelectedItems[0];
                object grid = Grid(form).SelectedObject;
                Assert.Equal(Name("RniTScanner"), item.Text);
                Assert.Equal((int) LonWorksInterfaces.AppImage.LonScannerInterface, item.ImageIndex);
                // An exact type check, since a LonScanner gets the base properties class, while an
                // RNI gets RniProperties as in AddRniFromTheMenu.
                Assert.Equal(typeof(RniBaseProperties), grid.GetType());
                Assert.Equal(true, Get(grid, "RNI_LonScanner"));
                Assert.Equal(1629, Value(item.Text, "RemoteTcpPort"));
            }
        }

        [Fact]
        public void AddRefusesABadEntryAndCreatesNothing()
        {
            // Defined beforehand so the first entry's key collides with it.
            Define(Name("RniTTaken"));
            int messages = TestEnv.Messages.Count;
            using (LonWorksInterfaces form = Open())
            {
                int count = List(form).Items.Count;
                // Three pairs mean three OK presses, each refused: a key in use, an empty key and
                // an invalid address. That yields three messages, the last naming the bad address,
                // and Cancel then closes the dialog.
                AnswerAdd("RniTTaken", "rni-host", "", "rni-host", "RniTFresh", "bad host!");
                Click(form, "menuAddRni");

                string[] shown = TestEnv.Messages.Skip(messages).ToArray();
                Assert.Equal(3, shown.Length);
                Assert.Contains("already in use", shown[0]);
                Assert.Contains("bad host!", shown[2]);
                // The list keeps its earlier count, and no key exists for the third entry, so a
                // refused entry leaves nothing behind.
                Assert.Equal(count, List(form).Items.Count);
                Assert.False(DevInterfaceDataConfig.DeviceKeyExists(Name("RniTFresh")));
            }
        }

        [Fact]
        public void GridShowsResourceNamesInOrder()
        {
            using (LonWorksInterfaces form = Open(Define(Name("RniTGrid"))))
            {
                GridItem root = Grid(form).SelectedGridItem;
                // Climbs from the selected row to the root, whose children are the category rows.
                while (root.Parent != null)
                    root = root.Parent;
                // Labels may carry leading GlobalizedObject.SortMark characters; trimming them
                // lets the assertions compare the bare names.
                Func<GridItem, string> label = row => row.Label.TrimStart(GlobalizedObject.SortMark);
                // Flattens the category rows into property rows in display order, so rows[0] is
                // Name and rows[5] is Port.
                GridItem[] rows = root.GridItems.Cast<GridItem>().SelectMany(category => category.GridItems.Cast<GridItem>()).ToArray();

                Assert.Equal(new[] { Resources.RM_Properties, Resources.RM_DeviceProperties, Resources.RM_DownlinkProperties,
                    Resources.RM_UplinkConnectivity, Resources.RM_Options }, root.GridItems.Cast<GridItem>().Select(label));
                Assert.Equal(new[] { "Name", "Description", "LonScanner", "Transceiver", "IP Address", "Port",
                    "Authentication", "Uplink Key", "Uplink Network Name", "Reset Counts" }, rows.Select(label));
                // Name is an expandable row whose children are Profile and Downlink Key; its
                // converter shows the full registry name.
                Assert.Equal(new[] { "Profile", "Downlink Key" }, rows[0].GridItems.Cast<GridItem>().Select(label));
                Assert.Equal(Name("RniTGrid"), rows[0].PropertyDescriptor.Converter.ConvertToString(rows[0].Value));
                Assert.Equal(Resources.RNI_PortDescription, rows[5].PropertyDescriptor.Description);
            }
        }

        [Fact]
        public void EditInTheGridIsStoredAndShownAfterARestart()
        {
            string name = Define(Name("RniTEdit"));
            int messages = TestEnv.Messages.Count;
            using (LonWorksInterfaces form = Open(name))
            {
                object grid = Grid(form).SelectedObject;
                // Authentication is a nested object, so its properties are set on it directly
                // rather than on the grid's object.
                object auth = Get(grid, "RNI_Authentication");
                Set(grid, "RNI_Description", "Edited");
                // Three of these sets are refused, each with one message: the address "bad host!",
                // port 0 and the phrase "too short". That makes the count of 3 asserted below, and
                // the stored address stays rni-host.
                Set(grid, "RNI_IPAddress", "bad host!");
                Set(grid, "RNI_Port", (ushort) 0);
                Set(grid, "RNI_Port", (ushort) 1700);
                // A key typed with colons, dashes, spaces and lower-case digits is stored as 32
                // upper-case hex digits with the separators dropped.
                Set(auth, "AuthenticationString", "00:11:22:33:44:55:66:77-88:99:aa:bb cc:dd:ee:ff");
                Assert.Equal("00112233445566778899AABBCCDDEEFF", Value(name, "NextAuthenticationKey"));
                // After the switch to Secret Phrase, the string is taken as a phrase. The accepted
                // phrase is stored as SharedSecret, and NextAuthenticationKey changes to the value
                // asserted below.
                Set(auth, "AuthenticationType", "Secret Phrase");
                Set(auth, "AuthenticationString", "too short");
                Set(auth, "AuthenticationString", "rni shared secret phrase");
                Set(grid, "RNI_UplinkKey", "Up1");
                Set(grid, "RNI_UplinkNetworkName", "Plant");
                Set(grid, "RNI_ResetCounts", true);

                Assert.Equal(3, TestEnv.Messages.Count - messages);
                Assert.Equal(new object[] { "Edited", "rni-host", 1700, "rni shared secret phrase",
                    "CDE33D16F6C51EA2B2B9B9EDE0DC0AAC", "Up1", "Plant" }, new[] { "", "RemoteTcpAddress", "RemoteTcpPort",
                    "SharedSecret", "NextAuthenticationKey", "UplinkKey", "LnsNetworkName" }.Select(value => Value(name, value)));
            }

            // A second window reads everything back from the registry: the edits persist, while
            // ResetCounts reads false again.
            using (LonWorksInterfaces form = Open(name))
            {
                object grid = Grid(form).SelectedObject;
                Assert.Equal(new object[] { "Edited", (ushort) 1700, "Plant", false },
                    new[] { "RNI_Description", "RNI_Port", "RNI_UplinkNetworkName", "RNI_ResetCounts" }.Select(property => Get(grid, property)));
                // The Authentication row's converter renders the type and the phrase joined by a
                // colon.
                Assert.Equal("Secret Phrase: rni shared secret phrase", TypeDescriptor.GetProperties(grid)["RNI_Authentication"]
                    .Converter.ConvertToString(Get(grid, "RNI_Authentication")));
            }
        }

        [Fact]
        public void ChangingProfileOrDownlinkKeyRenames()
        {
            string name = Define(Name("RniTRename")), renamed = Name("RNITRENAMED");
            Define(Name("RniTTaken"));
            int messages = TestEnv.Messages.Count;
            using (LonWorksInterfaces form = Open(name))
            {
                // RNI_Name is itself an object whose Profile and DownlinkKey properties rename the
                // definition when set.
                object xDriverName = Get(Grid(form).SelectedObject, "RNI_Name");
                // The uplink key is set before the rename, so the rename must carry its map entry
                // over to the new downlink key.
                Set(Grid(form).SelectedObject, "RNI_UplinkKey", "RniTUp");
                // A missing profile and a key in use are refused with one message each, in that
                // order, and only the last set renames.
                Set(xDriverName, "RNI_Profile", "Missing");
                Set(xDriverName, "RNI_DownlinkKey", "RniTTaken");
                Set(xDriverName, "RNI_DownlinkKey", "RNITRENAMED");

                // The renamed item stays selected, and both its Text and its Name key change, so
                // Items[key] finds it under the new name.
                ListViewItem item = List(form).SelectedItems[0];
                Assert.Equal(renamed, item.Text);
                Assert.Equal(renamed, item.Name);
                // The old key is gone while its data, such as the address, moved with the rename.
                Assert.False(DevInterfaceDataConfig.DeviceKeyExists(name));
                Assert.Equal("rni-host", Value(renamed, "RemoteTcpAddress"));
                using (RegistryKey map = Registry.LocalMachine.OpenSubKey(Uplinks))
                    Assert.Equal("RNITRENAMED", map.GetValue(Name("RniTUp")));
                string[] shown = TestEnv.Messages.Skip(messages).ToArray();
                Assert.Contains("\"Missing\" does not exist", shown[0]);
                Assert.Contains("already in use", shown[1]);
            }

            // The name keeps its case although the registry folds it.
            using (LonWorksInterfaces form = Open())
                Assert.Contains(renamed, List(form).Items.Cast<ListViewItem>().Select(item => item.Text));
        }

        [Fact]
        public void RestartListsDefinitionsAndWarnsOfAMissingProfile()
        {
            // The X.Gone. prefix puts the definition under the deleted profile; the PA type
            // reloads with the LonScanner image and port 1629.
            using (LonWorksInterfaces form = Open(DefineWithoutProfile("X.Gone.RniTRestart")))
            {
                object grid = Grid(form).SelectedObject;
                Assert.Equal((int) LonWorksInterfaces.AppImage.LonScannerInterface, List(form).SelectedItems[0].ImageIndex);
                Assert.Equal("rni-host", Get(grid, "RNI_IPAddress"));
                Assert.Equal((ushort) 1629, Get(grid, "RNI_Port"));
                // A missing profile is reported as the status label's tooltip, not as a message
                // box.
                Assert.Equal("Warning: The xDriver Profile \"Gone\" does not exist!",
                    Field<ToolStripStatusLabel>(form, "otherToolStripStatusLabel").ToolTipText);
            }
        }

        [Fact]
        public void RemoveAsksUnlessToldNotToAndSelectsTheNeighbour()
        {
            string first = Define(Name("RniTRemoveA")), second = Define(Name("RniTRemoveB"));
            // Forced off so the first remove asks its question.
            Settings.Default.SkipWarningOnRemove = false;
            using (LonWorksInterfaces form = Open(first))
            {
                ListView list = List(form);
                // Taken before the remove, since the expected selection is derived from it.
                int index = list.SelectedIndices[0];
                // The handler ticks the box and answers Yes, which both removes the definition and
                // turns SkipWarningOnRemove on.
                TestEnv.OnNextDialog<SkippableMessageBox>(box =>
                {
                    Field<CheckBox>(box, "checkBox").Checked = true;
                    box.DialogResult = DialogResult.Yes;
                });
                Click(form, "menuRemove");

                Assert.False(DevInterfaceDataConfig.DeviceKeyExists(first));
                Assert.False(list.Items.ContainsKey(first));
                // The item at the same index becomes selected, or the last one when the last was
                // removed. For example, removing index 3 of 4 items leaves 3 items, and
                // Math.Min(3, 2) selects index 2.
                Assert.Equal(Math.Min(index, list.Items.Count - 1), list.SelectedIndices[0]);
                Assert.True(Settings.Default.SkipWarningOnRemove);

                // No question this time.
                list.Items[second].Selected = true;
                // The Delete key takes the same remove path; with the setting now on no dialog
                // appears, so no handler is registered.
                form.interfacesList_KeyDown(list, new KeyEventArgs(Keys.Delete));
                Assert.False(DevInterfaceDataConfig.DeviceKeyExists(second));
                // The definition is also dropped from the window's static RniDevices collection,
                // not only from the list.
                Assert.DoesNotContain(LonWorksInterfaces.RniDevices, device => device.Name == second);
            }
        }

        [Fact]
        public void TestRunsWithItsDiagnosticMessagesAndStopTestAborts()
        {
            string name = Define(Name("RniTTest"));
            using (LonWorksInterfaces form = Open(name))
            {
                var progress = Field<ToolStripProgressBar>(form, "toolStripProgressBar");
                Set(Grid(form).SelectedObject, "RNI_ResetCounts", true);
                Click(form, "menuTest");
                // TestEnv.LastDiagCall holds the last call made to the diagnostics library as
                // text; the start call carries the definition's name, address and port 1628.
                Assert.Equal("StartRNITest(" + name + ", rni-host, 1628, 0, 1)", TestEnv.LastDiagCall);
                Assert.True(Field<MenuItem>(form, "menuTestStop").Visible);
                // Each level drives the window differently. 301's text reaches the diagnostic
                // window, 302's "7" sets the progress bar to 7, and 305's "TransceiverID: 5"
                // stores 5 under Transceiver ID.
                SendDiagnostic(form, 300, "Pinging the RNI");
                SendDiagnostic(form, 301, "Ping passed");
                SendDiagnostic(form, 302, "7");
                SendDiagnostic(form, 305, "TransceiverID: 5");
                Assert.Contains("Ping passed", Field<MyTextBox>(DevInterfaceInfo.DiagnosticWindow, "oText").Text);
                Assert.Equal(7, progress.Value);
                Assert.Equal(5, Value(name, "Transceiver ID"));
                // Level 303 ends the run: the window calls StopRNITest, shows Test again and hides
                // the progress bar.
                SendDiagnostic(form, 303, "");
                Assert.Equal("StopRNITest()", TestEnv.LastDiagCall);
                Assert.True(Field<MenuItem>(form, "menuTest").Visible);
                Assert.False(progress.Visible);

                // A second run is stopped by the user: the stop item calls AbortRNITest, and level
                // 304 then hides the stop item.
                Click(form, "menuTest");
                Click(form, "menuTestStop");
                Assert.Equal("AbortRNITest()", TestEnv.LastDiagCall);
                SendDiagnostic(form, 304, "");
                Assert.False(Field<MenuItem>(form, "menuTestStop").Visible);
            }
        }

        [Fact]
        public void EditProfileOpensTheEditorAndRechecksTheProfile()
        {
            using (LonWorksInterfaces form = Open(DefineWithoutProfile("X.Gone.RniTProfile")))
            {
                var warning = Field<ToolStripStatusLabel>(form, "otherToolStripStatusLabel");
                // The profile choices come from this converter's standard values, compared
                // lower-cased since the registry folds case.
                TypeConverter profiles = TypeDescriptor.GetProperties(Get(Grid(form).SelectedObject, "RNI_Name"))["RNI_Profile"].Converter;
                Assert.DoesNotContain("gone", profiles.GetStandardValues().Cast<string>().Select(profile => profile.ToLower()));
                Click(form, "menuXDriverProfile");
                // The editor is called with the profile name taken from the selected definition.
                Assert.Equal("Win32EditProfile(Gone)", Marshal.PtrToStringAnsi(ProfileLastCall()));
                Assert.Contains("\"Gone\" does not exist", warning.ToolTipText);

                // The editor made the profile.
                Registry.LocalMachine.CreateSubKey(Gone).Close();
                // Clicking again re-checks the profile, so the warning clears and the profile now
                // appears among the standard values.
                Click(form, "menuXDriverProfile");
                Assert.Null(warning.ToolTipText);
                Assert.Contains("gone", profiles.GetStandardValues().Cast<string>().Select(profile => profile.ToLower()));
            }
        }

        [Fact]
        public void TransceiverListsKeepTheirOwnRanges()
        {
            // Two lists over different ranges of one option; building the second must leave the
            // first yielding its own two entries.
            var first = new TransceiverList(TransceiverOption.TxidList, 0, 1);
            new TransceiverList(TransceiverOption.TxidList, 5, 5);
            Assert.Equal(new[] { "PL-20C", "PL-20N" }, first.GetStandardValues(null).Cast<string>());
        }
    }
}
