/*
 * Drives the main window through its menus, hidden controls and property grid to check that IP-852
 * interface definitions are created, edited, persisted, removed and tested, and reads the registry
 * to confirm what was written. Each test opens a fresh LonWorksInterfaces form with Open. Add
 * answers the add dialog through TestEnv.OnNextDialog before clicking the menu item that shows it.
 * Every name a test may create is recorded in names first, so Dispose can delete the matching
 * registry keys and static device entries even after a failed assertion. Dialog messages and
 * diagnostics calls are read back through TestEnv.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel.Properties;
using Microsoft.Win32;
using Xunit;
using Code = Garmetec.OpenLDV.ControlPanel.DevInterfaceDataConfig.ValidationMsgCode;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// IP-852 interfaces added, edited, listed again, removed and tested from the main
    /// window.
    /// </summary>
    public class Ip852Tests : IDisposable
    {
        /// <summary>
        /// Set by Open; a second Open replaces it, and Dispose disposes only the last instance.
        /// </summary>
        private LonWorksInterfaces form;
        /// <summary>
        /// Names recorded before each add or rename; Dispose uses them to clean up the registry and
        /// Ip852Devices.
        /// </summary>
        private readonly List<string> names = new List<string>();

        public Ip852Tests()
        {
            TestEnv.Init();
            // Job4 relies on the confirmation dialog appearing on remove, so the skip setting is
            // cleared for every test.
            Settings.Default.SkipWarningOnRemove = false;
        }

        public void Dispose()
        {
            if (form != null)
                form.Dispose();
            // Deletes only keys that still exist, since refused adds, the removal test and renames
            // leave some recorded names without a key.
            foreach (string name in names.Where(DevInterfaceDataConfig.DeviceKeyExists))
                DevInterfaceDataConfig.DeleteDeviceKey(name);
            // Ip852Devices is static and outlives the form, so the test entries are dropped here
            // to keep them out of later tests.
            LonWorksInterfaces.Ip852Devices.RemoveAll(device => names.Contains(device.Name));
        }

        private void Open()
        {
            form = new LonWorksInterfaces();
            form.Show();
            // Handles pending window messages so the form's load and layout are done before the
            // test inspects it.
            Application.DoEvents();
        }

        /// <summary>
        /// Reaches the private pane by field name; the list items are keyed by interface name,
        /// which Select and ContainsKey depend on.
        /// </summary>
        private ListView List { get { return TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").interfacesList; } }

        private Ip852Properties Grid
        {
            // The grid's selected object is the properties object of the selected interface; the
            // cast fails if another kind of interface is selected.
            get { return (Ip852Properties) TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").propertiesFormControl1.propertyGrid.SelectedObject; }
        }

        private void Click(string menuItem)
        {
            // Menu items are found by their field names, and DoEvents lets the UI updates from the
            // handler finish before assertions run.
            TestEnv.Field<MenuItem>(form, menuItem).PerformClick();
            Application.DoEvents();
        }

        private static void Fill(AddIp852Form f, string name, string address, string port)
        {
            TestEnv.Field<TextBox>(f, "txtName").Text = name;
            TestEnv.Field<TextBox>(f, "txtAddress").Text = address;
            TestEnv.Field<TextBox>(f, "txtPort").Text = port;
            // Clicking OK runs the dialog's validation; on refusal a message is recorded and
            // Ip852Info stays null, which AddRefusesInvalidEntriesAndKeepsTheDialogOpen checks.
            TestEnv.Field<Button>(f, "btnOK").PerformClick();
        }

        /// <summary>Interface > Add > IP-852 Interface..., answered with the given entries; closed if refused.</summary>
        private void Add(string name, string address, string port)
        {
            // Recorded before the dialog so Dispose cleans up even when the add fails.
            names.Add(name);
            // The handler must be registered before the click that shows the modal dialog, because
            // the click does not return until the dialog closes.
            TestEnv.OnNextDialog<AddIp852Form>(f =>
            {
                Fill(f, name, address, port);
                // A null Ip852Info after OK means the entries were refused and the dialog is still
                // open; cancelling ends the modal loop so the test can go on.
                if (f.Ip852Info == null)
                    f.DialogResult = DialogResult.Cancel;
            });
            Click("menuAddIp852");
        }

        private void Select(string name)
        {
            // Items[name] is null for an unlisted name, so this throws rather than selecting
            // nothing.
            List.Items[name].Selected = true;
            Application.DoEvents();
        }

        private static object Stored(string name, string value)
        {
            // Opened without write access; GetValue gives null for a value that is not stored,
            // which the authentication test relies on.
            using (RegistryKey key = DevInterfaceDataConfig.OpenDeviceKey(name, false))
                return key.GetValue(value);
        }

        [Fact]
        public void Job1_AddListsSelectsAndShowsTheInterface()
        {
            Open();
            Add("ip852-add", "127.0.0.1", "1628");

            // Adding selects the new item, so the grid shows its properties without a separate
            // Select.
            Assert.Equal("ip852-add", List.SelectedItems[0].Text);
            Assert.Equal("127.0.0.1", Grid.IP852_IPAddress);
            Assert.Equal(1628, Grid.IP852_Port);
            // The stored values are compared as boxed ints, so ClassID and IpPort must be written
            // as DWORD values, not strings.
            Assert.Equal((int) LdvDriverId.LDV_DRIVERID_LWIP, Stored("ip852-add", "ClassID"));
            Assert.Equal("127.0.0.1", Stored("ip852-add", "IpAddress"));

            // The same address on another port is another interface.
            Add("ip852-add2", "127.0.0.1", "1700");
            Assert.Equal("ip852-add2", List.SelectedItems[0].Text);
            Assert.Equal(1700, Stored("ip852-add2", "IpPort"));
        }

        [Fact]
        public void WithoutLnsTheCommandsAreDisabledAndDefinitionsNotListed()
        {
            // The definition is written straight to the registry before the LNS key is deleted, to
            // check that the window then leaves it out of the list.
            names.Add("ip852-nolns");
            Ip852DataConfig.Create("ip852-nolns", "127.0.0.2", 1702);
            // The version is saved so the finally block can recreate the LNS key; only the Version
            // value is written back.
            string version = App.LnsVersion;
            Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\LonWorks\LNS");
            try
            {
                Open();
                Assert.False(TestEnv.Field<MenuItem>(form, "menuAddIp852").Enabled);
                // The add command must be missing from the context menu as well as disabled in the
                // main menu; items are matched by their text.
                Assert.DoesNotContain(TestEnv.Field<ContextMenu>(form, "addContextMenu").MenuItems.Cast<MenuItem>(),
                    item => item.Text == TestEnv.Field<MenuItem>(form, "menuAddIp852").Text);
                Assert.False(List.Items.ContainsKey("ip852-nolns"));
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LonWorks\LNS"))
                    key.SetValue("Version", version);
            }
        }

        [Fact]
        public void Job2_EditWritesThroughAndRefusesAnAddressThatIsNotIpv4()
        {
            Open();
            Add("ip852-edit", "127.0.0.3", "1703");
            Ip852Properties grid = Grid;

            // Each grid setter writes through to the registry at once, with no separate save step.
            grid.IP852_IPAddress = "127.0.0.33";
            grid.IP852_Port = 1733;
            grid.IP852_Description = "edited";
            grid.IP852_ChannelTiming = 40;
            // The rename comes last so the other values are read back under the new name; the new
            // name is recorded first for cleanup.
            names.Add("ip852-edited");
            grid.IP852_Name = "ip852-edited";

            Assert.Equal("ip852-edited", List.SelectedItems[0].Text);
            Assert.Equal("127.0.0.33", Stored("ip852-edited", "IpAddress"));
            Assert.Equal(1733, Stored("ip852-edited", "IpPort"));
            // The empty value name reads the key's default value, where the description is stored.
            Assert.Equal("edited", Stored("ip852-edited", ""));
            Assert.Equal(40, Stored("ip852-edited", "ChannelTiming"));

            // An IPv6 address is refused: a message is shown, and neither the stored nor the
            // displayed address changes.
            grid.IP852_IPAddress = "fe80::1";
            Assert.Equal(DevInterfaceDataConfig.GetMsgString(Code.InvalidIpv4AddrError, null), TestEnv.Messages.Last());
            Assert.Equal("127.0.0.33", Stored("ip852-edited", "IpAddress"));
            Assert.Equal("127.0.0.33", grid.IP852_IPAddress);
        }

        [Fact]
        public void AuthenticationWritesTheKeyOrThePhraseWithItsMd5Key()
        {
            Open();
            Add("ip852-auth", "127.0.0.9", "1709");
            AuthenticationOption auth = Grid.IP852_Authentication;

            // A colon-separated hex key is stored as uppercase hex digits without separators, so
            // 16 bytes give 32 characters.
            auth.AuthenticationString = "00:11:22:33:44:55:66:77:88:99:aa:bb:cc:dd:ee:ff";
            Assert.Equal("00112233445566778899AABBCCDDEEFF", Stored("ip852-auth", "AuthenticationKey"));
            // An unparsable key is refused with the invalid-key message.
            auth.AuthenticationString = "no key";
            Assert.Equal(Resources.RM_InvalidAuthKey, TestEnv.Messages.Last());

            const string phrase = "a phrase of 16 chars or more";
            // The type is switched before the string is set, so the string is taken as a phrase
            // rather than as a key.
            auth.AuthenticationType = AuthenticationOption.SECRET_PHRASE;
            auth.AuthenticationString = phrase;
            Assert.Equal(phrase, Stored("ip852-auth", "SharedSecret"));
            // In phrase mode both the phrase and its MD5-derived key are written.
            Assert.Equal(AuthenticationOption.CreateMD5String(phrase), Stored("ip852-auth", "AuthenticationKey"));

            // The stored phrase tells the type after a restart; MD5 mode drops the stored phrase.
            form.Close();
            Open();
            Select("ip852-auth");
            auth = Grid.IP852_Authentication;
            Assert.Equal(AuthenticationOption.SECRET_PHRASE, auth.AuthenticationType);
            auth.AuthenticationType = AuthenticationOption.MD5_KEY;
            Assert.Null(Stored("ip852-auth", "SharedSecret"));
        }

        [Fact]
        public void Job3_RestartListsItAgainWithTheSameValues_AndWarnsOfAnInvalidStoredAddress()
        {
            Open();
            Add("ip852-restart", "127.0.0.4", "1704");
            // Description and channel timing set through the grid must survive closing and
            // reopening the window.
            Grid.IP852_Description = "kept";
            Grid.IP852_ChannelTiming = 7;
            form.Close();

            Open();
            Select("ip852-restart");
            Assert.Equal("kept", Grid.IP852_Description);
            Assert.Equal("127.0.0.4", Grid.IP852_IPAddress);
            Assert.Equal(1704, Grid.IP852_Port);
            Assert.Equal(7, Grid.IP852_ChannelTiming);
            // The address warning label stays hidden for a valid stored address.
            Assert.False(TestEnv.Field<ToolStripStatusLabel>(form, "otherToolStripStatusLabel").Visible);
            form.Close();

            // The address is corrupted directly in the registry, which bypasses the grid's IPv4
            // check, so the warning appears on the next load.
            using (RegistryKey key = DevInterfaceDataConfig.OpenDeviceKey("ip852-restart", true))
                key.SetValue("IpAddress", "not-an-address");
            Open();
            Select("ip852-restart");
            ToolStripStatusLabel warning = TestEnv.Field<ToolStripStatusLabel>(form, "otherToolStripStatusLabel");
            Assert.True(warning.Visible);
            Assert.Equal(Resources.IP852_AddrWarning, warning.ToolTipText);
        }

        [Fact]
        public void Job4_RemoveAsksFirstAndDeletesOnlyOnYes()
        {
            Open();
            Add("ip852-remove", "127.0.0.5", "1705");

            // Answering No must leave the registry key in place.
            TestEnv.OnNextDialog<SkippableMessageBox>(f => f.DialogResult = DialogResult.No);
            Click("menuRemove");
            Assert.True(DevInterfaceDataConfig.DeviceKeyExists("ip852-remove"));

            // Yes deletes the key, the list item and the static device entry.
            TestEnv.OnNextDialog<SkippableMessageBox>(f => f.DialogResult = DialogResult.Yes);
            Click("menuRemove");
            Assert.False(DevInterfaceDataConfig.DeviceKeyExists("ip852-remove"));
            Assert.False(List.Items.ContainsKey("ip852-remove"));
            Assert.DoesNotContain(LonWorksInterfaces.Ip852Devices, device => device.Name == "ip852-remove");
        }

        [Fact]
        public void Job5_TestAndStopReachTheDiagnosticsWithNameAddressAndPort()
        {
            Open();
            Add("ip852-test", "127.0.0.6", "1706");

            Click("menuTest");
            // TestEnv.LastDiagCall holds the last diagnostics call as text, with the interface's
            // name, address and port as arguments.
            Assert.Equal("StartIP852Test(ip852-test, 127.0.0.6, 1706)", TestEnv.LastDiagCall);
            Click("menuTestStop");
            // The abort may be recorded after the click returns, so the test polls up to 50 times
            // at 20 ms, about one second, before asserting.
            for (int i = 0; i < 50 && TestEnv.LastDiagCall != "AbortIP852Test()"; i++)
                Thread.Sleep(20);
            Assert.Equal("AbortIP852Test()", TestEnv.LastDiagCall);

            // The diagnostics report the end of a test with WM_COPYDATA; the test is then stopped.
            Click("menuTest");
            // COPYDATASTRUCT is a private nested type of the form, so it is built by reflection
            // and copied to unmanaged memory, as a WM_COPYDATA sender's structure would be.
            Type type = typeof(LonWorksInterfaces).GetNestedType("COPYDATASTRUCT", BindingFlags.NonPublic);
            object data = Activator.CreateInstance(type);
            type.GetField("eLevel").SetValue(data, 303); // MsgTestComplete
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(type));
            try
            {
                Marshal.StructureToPtr(data, ptr, false);
                // The structure pointer travels as LParam; WndProc is protected, so it is invoked
                // by reflection instead of sending a window message.
                Message m = Message.Create(form.Handle, LonWorksInterfaces.WM_COPYDATA, IntPtr.Zero, ptr);
                typeof(LonWorksInterfaces).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { m });
            }
            finally
            {
                // Freed only after WndProc has read the structure, even if the invocation throws.
                Marshal.FreeHGlobal(ptr);
            }
            Assert.Equal("StopIP852Test()", TestEnv.LastDiagCall);
        }

        [Fact]
        public void AddRefusesInvalidEntriesAndKeepsTheDialogOpen()
        {
            Open();
            Add("ip852-used", "127.0.0.7", "1707");
            // Each case gives name, address and port with its expected refusal code, and one
            // dialog takes them all in turn. A 129-character name is too long. "IP852-USED"
            // collides with "ip852-used", so duplicates are matched regardless of case. "10.1" is
            // not a valid address, while "::1" is valid but not IPv4. The last case reuses the
            // existing address and port.
            var cases = new[]
            {
                Tuple.Create("", "127.0.0.8", "1708", Code.EmptyNiName),
                Tuple.Create(new string('n', 129), "127.0.0.8", "1708", Code.NameTooLongError),
                Tuple.Create("ip852/bad", "127.0.0.8", "1708", Code.BadNINameError),
                Tuple.Create("IP852-USED", "127.0.0.8", "1708", Code.DuplicateNiName),
                Tuple.Create("ip852-new", "::1", "1708", Code.InvalidIpv4AddrError),
                Tuple.Create("ip852-new", "10.1", "1708", Code.InvalidIpAddrError),
                Tuple.Create("ip852-new", "127.0.0.8", "0", Code.PortOutOfRangeError),
                Tuple.Create("ip852-new", "127.0.0.7", "1707", Code.AddrInUseError),
            };
            var seen = new List<string>();
            bool open = true;
            TestEnv.OnNextDialog<AddIp852Form>(f =>
            {
                foreach (var c in cases)
                {
                    Fill(f, c.Item1, c.Item2, c.Item3);
                    seen.Add(TestEnv.Messages.Last());
                    // open stays true only if every refusal left the dialog visible with no
                    // result.
                    open &= f.Visible && f.Ip852Info == null;
                }
                // Cancel closes the dialog after the last case so Click can return.
                f.DialogResult = DialogResult.Cancel;
            });
            Click("menuAddIp852");

            Assert.True(open);
            // Expected messages are built with the trimmed name, so the dialog must report the
            // name trimmed.
            Assert.Equal(cases.Select(c => DevInterfaceDataConfig.GetMsgString(c.Item4, c.Item1.Trim())), seen);
            Assert.False(DevInterfaceDataConfig.DeviceKeyExists("ip852-new"));
            // Exactly one ip852- entry remains, the one added first, so none of the refused cases
            // was added.
            Assert.Single(List.Items.Cast<ListViewItem>(), item => item.Text.StartsWith("ip852-"));
        }

        [Fact]
        public void Ipv4AddressesGiveTheirHostAndNetworkOrderValues()
        {
            var address = System.Net.IPAddress.Parse("192.168.1.2");
            Assert.Equal(unchecked((int) 0xC0A80102), address.HostAddressIPv4());
            Assert.Equal(BitConverter.ToInt32(new byte[] { 192, 168, 1, 2 }, 0), address.NetAddressIPv4());
        }
    }
}
