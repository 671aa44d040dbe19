using System;
using System.ComponentModel;
using System.IO;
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
    /// The USB interfaces of the device stand-in's data file (LON11 ready, LON12 in use,
    /// LON13 detached).
    /// </summary>
    public class UsbTests
    {
        /// <summary>
        /// Non-public instance members: the window's private methods and the private parts of
        /// Mono's grid and dialogs.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public UsbTests()
        {
            TestEnv.Init();
            Settings.Default.ShowDetached = false;
        }

        #region Helpers shared with the U60 tests

        /// <summary>
        /// Showing the window creates its controls; callers dispose of it with using.
        /// </summary>
        internal static LonWorksInterfaces Start()
        {
            var form = new LonWorksInterfaces();
            form.Show();
            return form;
        }

        internal static ListView List(LonWorksInterfaces form)
        {
            // The interface list and the properties control live on the window's private pane
            // field, not on the form itself.
            return TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").interfacesList;
        }

        internal static PropertiesFormControl Grid(LonWorksInterfaces form)
        {
            return TestEnv.Field<LonWorksInterfacesPane>(form, "lonWorksInterfacesPane").propertiesFormControl1;
        }

        internal static string[] Names(LonWorksInterfaces form)
        {
            return List(form).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        internal static void Select(LonWorksInterfaces form, string name)
        {
            // SelectInterfaceName is private and receives null as its second argument. The assert
            // fails at once if the named item did not end up selected.
            typeof(LonWorksInterfaces).GetMethod("SelectInterfaceName", Private).Invoke(form, new object[] { name, null });
            Assert.Equal(name, List(form).SelectedItems[0].Text);
        }

        internal static string Status(LonWorksInterfaces form)
        {
            return TestEnv.Field<ToolStripStatusLabel>(form, "statusToolStripStatusLabel").Text;
        }

        internal static void Click(LonWorksInterfaces form, string menuItem)
        {
            // Enabled is asserted first, with the item's name as the failure message, so a test
            // only clicks what a user could click.
            MenuItem item = TestEnv.Field<MenuItem>(form, menuItem);
            Assert.True(item.Enabled, menuItem);
            item.PerformClick();
        }

        internal static void WndProc(LonWorksInterfaces form, int msg, IntPtr wParam, IntPtr lParam)
        {
            // WndProc is protected. Calling it through reflection handles the message
            // synchronously, without a message loop; the message is addressed to the form's own
            // handle.
            typeof(LonWorksInterfaces).GetMethod("WndProc", Private)
                .Invoke(form, new object[] { Message.Create(form.Handle, msg, wParam, lParam) });
        }

        /// <summary>The grid entry of a property, as the user selects it.</summary>
        internal static GridItem Entry(PropertyGrid grid, string property)
        {
            // Climbs from the current selection to the root, so some grid item must already be
            // selected. The tree is then searched for the first row with that property name.
            // Category rows have no descriptor, hence the null check; First throws if no row
            // matches.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            GridItem entry = Flatten(root).First(row => row.PropertyDescriptor != null && row.PropertyDescriptor.Name == property);
            // The found row is also selected, so callers such as OpenBufferDialog act on it.
            grid.SelectedGridItem = entry;
            return entry;
        }

        private static GridItem[] Flatten(GridItem item)
        {
            // Returns the item followed by all of its descendants, parent before children.
            return new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(Flatten)).ToArray();
        }

        internal static object GridView(PropertyGrid grid)
        {
            // Mono's private grid view; it holds the grid_textbox and the DialogButtonClicked
            // handler that the helpers use.
            return TestEnv.Field<object>(grid, "property_grid_view");
        }

        /// <summary>Copies the device stand-in's data file with one device changed and uses it.</summary>
        internal static string UseDevicesFile(string serialNumberOrPort, string attribute, string value)
        {
            // Each call writes a new, uniquely named copy, which the caller must delete.
            string path = Path.Combine(Path.GetTempPath(), "devices-" + Guid.NewGuid().ToString("N") + ".xml");
            var doc = System.Xml.Linq.XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.xml"));
            // A device is matched by serial number or by COM port, so USB ("UA100013") and U60
            // ("COM5") devices both work. Only the first match is changed, and First throws if
            // nothing matches.
            doc.Root.Elements().First(device => (string) device.Attribute("serialNumber") == serialNumberOrPort
                                            || (string) device.Attribute("comPort") == serialNumberOrPort)
                .SetAttributeValue(attribute, value);
            doc.Save(path);
            Environment.SetEnvironmentVariable(LdvInterface.DEVICES_FILE_VARIABLE, path);
            return path;
        }

        #endregion

        private static void OpenBufferDialog(LonWorksInterfaces form)
        {
            // Selects the application input buffer entry, then invokes the view's private
            // DialogButtonClicked as if the entry's button were pressed. The editor's dialog is
            // modal, so this returns only after the dialog closes, and a handler has to be queued
            // beforehand.
            PropertyGrid grid = Grid(form).propertyGrid;
            Entry(grid, "USB_ApplicationBufferInput");
            object view = GridView(grid);
            view.GetType().GetMethod("DialogButtonClicked", Private).Invoke(view, new object[] { null, EventArgs.Empty });
        }

        private static T Part<T>(UltaBufferCfgForm dialog, string name)
        {
            // Reads one of the dialog's designer controls by its field name.
            return TestEnv.Field<T>(dialog, name);
        }

        [Fact]
        public void StartListsAttachedUsbInterfacesWithTheirState()
        {
            using (LonWorksInterfaces form = Start())
            {
                Assert.Contains("LON11", Names(form));
                Assert.Contains("LON12", Names(form));
                Assert.DoesNotContain("LON13", Names(form));

                Select(form, "LON11");
                Assert.Equal(Resources.RM_Ready, Status(form));
                var properties = Assert.IsType<UltaProperties>(Grid(form).propertyGrid.SelectedObject);
                Assert.Equal("FT-10", properties.USB_Transceiver);
                Assert.Equal("Count: 3, Size: 66", properties.USB_ApplicationBufferInput);
                Assert.Equal((ushort) 2048, properties.USB_BufferMemory);
                // These defaults (Count 3, Size 66, required 1122 of 2048) are the starting point
                // for the buffer dialog test below.
                Assert.Equal((ushort) 1122, properties.USB_RequiredMemory);

                Select(form, "LON12");
                Assert.Equal(Resources.RM_InUse, Status(form));
                // An interface in use shows the unavailable label and no properties object, so it
                // cannot be edited.
                Assert.True(Grid(form).labelUnavailable.Visible);
                Assert.Null(Grid(form).propertyGrid.SelectedObject);

                Click(form, "menuShowDetached");
                Select(form, "LON13");
                Assert.Equal(Resources.RM_Detached, Status(form));
                Assert.True(Grid(form).labelUnavailable.Visible);
                // A detached USB interface also gets its own list image.
                Assert.Equal((int) LonWorksInterfaces.AppImage.UsbDetached, List(form).SelectedItems[0].ImageIndex);

                Click(form, "menuShowDetached");
                Assert.DoesNotContain("LON13", Names(form));
                Assert.Contains("LON11", Names(form));
            }
        }

        [Fact]
        public void BufferDialogFollowsEachChoiceAndStoresTheConfigurationOnTheDevice()
        {
            try
            {
                using (LonWorksInterfaces form = Start())
                {
                    Select(form, "LON11");
                    // Queued before OpenBufferDialog, which blocks; the handler runs from the idle
                    // event while the dialog is up, and it must close the dialog.
                    TestEnv.OnNextDialog<UltaBufferCfgForm>(dialog =>
                    {
                        var required = Part<Label>(dialog, "lblRequiredMemory");
                        var ok = Part<Button>(dialog, "btnOK");
                        var warning = Part<PictureBox>(dialog, "pctBufOverflowWarning");
                        Assert.Equal("2048", Part<Label>(dialog, "lblBufferMemory").Text);
                        Assert.Equal("1122", required.Text);

                        // Mismatched application sizes are tolerated: the larger is used.
                        Part<ComboBox>(dialog, "cmbAppInBufSize").Text = "34";
                        Assert.True(ok.Enabled);
                        Assert.True(warning.Visible);

                        Part<ComboBox>(dialog, "cmbNetInBufCount").Text = "191";
                        Assert.Equal("13266", required.Text);
                        Assert.False(ok.Enabled);
                        Assert.Equal(LdvCode.LDV_BUFFER_MEMORY_EXCEEDED.ToDescription(),
                            Part<ToolTip>(dialog, "errorToolTip").GetToolTip(warning));

                        // Defaults restores the 1122 configuration and enables OK again.
                        Part<Button>(dialog, "btnDefaults").PerformClick();
                        Assert.Equal("1122", required.Text);
                        Assert.True(ok.Enabled);

                        // The expected 1254 is 132 above the defaults' 1122 at Count 3, which
                        // matches two more buffers of Size 66.
                        Part<ComboBox>(dialog, "cmbAppInBufCount").Text = "5";
                        Assert.Equal("1254", required.Text);
                        // OK closes the dialog itself, so this handler sets no DialogResult.
                        ok.PerformClick();
                    });
                    OpenBufferDialog(form);
                    // Once the dialog has closed, no buffer editor is recorded as current.
                    Assert.Null(BufCfgEditor.CurrentEditor);
                    var properties = (UltaProperties) Grid(form).propertyGrid.SelectedObject;
                    Assert.Equal("Count: 5, Size: 66", properties.USB_ApplicationBufferInput);
                    Assert.Equal((ushort) 1254, properties.USB_RequiredMemory);
                }

                // After a restart the device still has it; Ctrl+Defaults repairs it.
                using (LonWorksInterfaces form = Start())
                {
                    Select(form, "LON11");
                    Assert.Equal("Count: 5, Size: 66",
                        ((UltaProperties) Grid(form).propertyGrid.SelectedObject).USB_ApplicationBufferInput);
                    // Holds Control down by writing the entry in the key state table of Mono's X11
                    // keyboard, so the Defaults click is read as Ctrl+Defaults. The key is
                    // released in finally so that no later test sees Control held.
                    TestEnv.OnNextDialog<UltaBufferCfgForm>(dialog =>
                    {
                        Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
                        object keyboard = x11.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                        var keys = TestEnv.Field<byte[]>(keyboard, "key_state_table");
                        keys[(int) Keys.ControlKey] = 0x80;
                        try
                        {
                            Part<Button>(dialog, "btnDefaults").PerformClick();
                        }
                        finally
                        {
                            keys[(int) Keys.ControlKey] = 0;
                        }
                    });
                    // Ctrl+Defaults leads to a second modal dialog. This handler expects it to
                    // show the repaired 1122 and cancels it.
                    TestEnv.OnNextDialog<UltaBufferCfgForm>(dialog =>
                    {
                        Assert.Equal("1122", Part<Label>(dialog, "lblRequiredMemory").Text);
                        dialog.DialogResult = DialogResult.Cancel;
                    });
                    OpenBufferDialog(form);
                    // Although the second dialog was cancelled, the device is back at Count 3, so
                    // Ctrl+Defaults itself wrote the repair.
                    Assert.Equal("Count: 3, Size: 66",
                        ((UltaProperties) Grid(form).propertyGrid.SelectedObject).USB_ApplicationBufferInput);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so that later tests do not see LON11's
                // changed buffers.
                LdvInterface.RepairBufferConfig("LON11");
            }
        }

        [Fact]
        public void RenameAndDescribeInTheGrid()
        {
            using (LonWorksInterfaces form = Start())
            {
                Select(form, "LON11");
                var properties = (UltaProperties) Grid(form).propertyGrid.SelectedObject;
                PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(properties);
                string changed = null;
                // Records the name of the last changed property, to check that the rename raised
                // PropertyChanged for USB_Name.
                properties.PropertyChanged += (sender, e) => changed = e.PropertyName;
                try
                {
                    descriptors["USB_Name"].SetValue(properties, "LON11 Renamed");
                    Assert.Equal("USB_Name", changed);
                    Assert.Equal("LON11 Renamed", List(form).SelectedItems[0].Text);
                    // The registry key follows the rename: a key exists under the new name and
                    // none remains under the old one.
                    Assert.True(DevInterfaceDataConfig.DeviceKeyExists("LON11 Renamed"));
                    Assert.False(DevInterfaceDataConfig.DeviceKeyExists("LON11"));
                    // The definition still names the same device.
                    Assert.Equal(Resources.RM_Ready, Status(form));
                    Assert.Equal("UA100011", properties.USB_SerialNumber);

                    descriptors["USB_Description"].SetValue(properties, "Bench interface");
                    Assert.Equal("Bench interface", List(form).SelectedItems[0].ToolTipText);
                    Assert.Equal("Bench interface", UltaDataConfig.Find("LON11 Renamed").Description);
                }
                finally
                {
                    // The description and name are put back even after a failure, so the other
                    // tests still find LON11 as they expect.
                    descriptors["USB_Description"].SetValue(properties, "USB Network Interface");
                    descriptors["USB_Name"].SetValue(properties, "LON11");
                }
            }
        }

        /// <summary>Each diagnostics command reaches the stand-in's entry point with the device's name.</summary>
        internal static void AssertDiagnostics(LonWorksInterfaces form, string name, string prefix)
        {
            Select(form, name);
            foreach (string call in new[] { "Wink:Wink", "Test:StartTest", "TestStop:StopTest", "Comm:Comm",
                "CommQuit:QuitComm", "Service:ServicePin", "Reset:Reset" })
            {
                // PerformClick is called directly, not through Click, so Enabled is not asserted
                // here.
                TestEnv.Field<MenuItem>(form, "menu" + call.Split(':')[0]).PerformClick();
                Assert.StartsWith(prefix + call.Split(':')[1] + "(" + name + ", ", TestEnv.LastDiagCall);
            }
        }

        /// <summary>Runs test, then puts back the definition of name if the test removed it.</summary>
        internal static void KeepDefinition(string name, Action test)
        {
            // All value names and values of the definition's key are saved before the test runs,
            // so the key must exist at this point.
            string[] names;
            object[] values;
            using (RegistryKey key = DevInterfaceDataConfig.OpenDeviceKey(name, false))
            {
                names = key.GetValueNames();
                values = names.Select(value => key.GetValue(value)).ToArray();
            }
            try
            {
                test();
            }
            finally
            {
                // Only a key that is gone is recreated. A key the test left in place is not
                // touched, even if its values changed.
                if (!DevInterfaceDataConfig.DeviceKeyExists(name))
                {
                    using (RegistryKey key = DevInterfaceDataConfig.CreateDeviceKey(name))
                    {
                        for (int i = 0; i < names.Length; i++)
                            key.SetValue(names[i], values[i]);
                    }
                }
            }
        }

        [Fact]
        public void DiagnosticsReachTheStandInWithTheDeviceName()
        {
            using (LonWorksInterfaces form = Start())
            {
                AssertDiagnostics(form, "LON11", "Usb");
            }
        }

        [Fact]
        public void WindowShowsServicePinMessagesAndRescansOnDeviceChange()
        {
            using (LonWorksInterfaces form = Start())
            {
                // The ID messages carry pointers to unmanaged buffers of 6 and 8 bytes. The window
                // is expected to print each byte as a hex pair, so 0xAB appears as AB.
                IntPtr neuronId = Marshal.AllocHGlobal(6), programId = Marshal.AllocHGlobal(8);
                Marshal.Copy(new byte[] { 1, 2, 3, 4, 5, 0xAB }, 0, neuronId, 6);
                Marshal.Copy(new byte[] { 0x90, 0, 0, 0, 0, 0, 0, 1 }, 0, programId, 8);
                WndProc(form, LonWorksInterfaces.WM_SERVICEPIN_NEURONID, neuronId, programId);
                WndProc(form, LonWorksInterfaces.WM_SERVICEPIN_PINGPASS, IntPtr.Zero, IntPtr.Zero);
                WndProc(form, LonWorksInterfaces.WM_SERVICEPIN_PINGFAIL, IntPtr.Zero, IntPtr.Zero);
                // Freed only after the messages have been handled; WndProc runs synchronously, so
                // the buffers are no longer read.
                Marshal.FreeHGlobal(neuronId);
                Marshal.FreeHGlobal(programId);
                // The output goes to the text box of the shared DiagnosticWindow.
                string text = TestEnv.Field<TextBox>(DevInterfaceInfo.DiagnosticWindow, "oText").Text;
                Assert.Contains("Neuron ID: 01 02 03 04 05 AB", text);
                Assert.Contains("Program ID: 90 00 00 00 00 00 00 01", text);
                Assert.Contains("** Ping Passed **", text);
                Assert.Contains("** Ping Failed **", text);

                // The broadcast carries the class GUID that the window declares, with dbcc_size
                // taken from the struct's own Size.
                var broadcast = new User32.DEV_BROADCAST_DEVICEINTERFACE
                {
                    dbcc_size = User32.DEV_BROADCAST_DEVICEINTERFACE.Size,
                    dbcc_devicetype = 5,
                    dbcc_classguid = LonWorksInterfaces.GUID_DEVINTERFACE_FTDUSB_DEVICE,
                };
                IntPtr lParam = Marshal.AllocHGlobal(User32.DEV_BROADCAST_DEVICEINTERFACE.Size);
                Marshal.StructureToPtr(broadcast, lParam, false);
                // Marks UA100013, the detached LON13, as attached in a copy of the data file, so a
                // rescan is expected to list LON13.
                string devices = UseDevicesFile("UA100013", "attached", "true");
                try
                {
                    // While a buffer editor is open, the rescan waits for it to close.
                    Select(form, "LON11");
                    // The arrival message is delivered while the buffer dialog is open, and LON13
                    // must not appear yet. The list is expected to change only after the dialog
                    // closes and OpenBufferDialog returns.
                    TestEnv.OnNextDialog<UltaBufferCfgForm>(dialog =>
                    {
                        WndProc(form, LonWorksInterfaces.WM_DEVICECHANGE, (IntPtr) LonWorksInterfaces.DBT_DEVICEARRIVAL, lParam);
                        Assert.DoesNotContain("LON13", Names(form));
                        dialog.DialogResult = DialogResult.Cancel;
                    });
                    OpenBufferDialog(form);
                    Assert.Contains("LON13", Names(form));
                    // The delayed rescan keeps LON11 selected.
                    Assert.Equal("LON11", List(form).SelectedItems[0].Text);

                    Environment.SetEnvironmentVariable(LdvInterface.DEVICES_FILE_VARIABLE, null);
                    WndProc(form, LonWorksInterfaces.WM_DEVICECHANGE, (IntPtr) LonWorksInterfaces.DBT_DEVICEREMOVECOMPLETE, lParam);
                    Assert.DoesNotContain("LON13", Names(form));
                }
                finally
                {
                    // Cleanup runs even after a failure: the variable is cleared, the copy deleted
                    // and the broadcast buffer freed.
                    Environment.SetEnvironmentVariable(LdvInterface.DEVICES_FILE_VARIABLE, null);
                    File.Delete(devices);
                    Marshal.FreeHGlobal(lParam);
                }
            }
        }

        [Fact]
        public void RemoveDetachedInterfaceAfterConfirmingItsSerialNumber()
        {
            // Confirmation is switched on so the SkippableMessageBox appears; KeepDefinition puts
            // LON13's key back afterwards.
            Settings.Default.SkipWarningOnRemove = false;
            KeepDefinition("LON13", () =>
            {
                using (LonWorksInterfaces form = Start())
                {
                    Click(form, "menuShowDetached");
                    Select(form, "LON13");
                    // Wink is disabled for a detached interface.
                    Assert.False(TestEnv.Field<MenuItem>(form, "menuWink").Enabled);
                    string question = null;
                    TestEnv.OnNextDialog<SkippableMessageBox>(box =>
                    {
                        // The box's first Label holds the question, which must quote the device's
                        // serial number.
                        question = box.Controls.OfType<Label>().First().Text;
                        box.DialogResult = DialogResult.Yes;
                    });
                    Click(form, "menuRemove");
                    Assert.Contains("\"UA100013\"", question);
                    Assert.DoesNotContain("LON13", Names(form));
                    Assert.False(DevInterfaceDataConfig.DeviceKeyExists("LON13"));
                }
            });
        }
    }
}
