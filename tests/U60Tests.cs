using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garmetec.OpenLDV.ControlPanel.Properties;
using Xunit;
using static Garmetec.OpenLDV.ControlPanel.Tests.UsbTests;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// The U60 interfaces of the device stand-in's data file (LON14 attached, LON15
    /// detached).
    /// </summary>
    public class U60Tests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each one. Init seeds
        /// the registry only once per process, and ShowDetached is reset so every test starts with
        /// detached interfaces hidden, whatever an earlier test left.
        /// </summary>
        public U60Tests()
        {
            TestEnv.Init();
            Settings.Default.ShowDetached = false;
        }

        /// <summary>Types text into a grid entry and commits it, as the user does with Enter.</summary>
        private static void TypeIn(PropertyGrid grid, GridItem entry, string text)
        {
            // The entry is selected first, as a user would click it, before its text box is filled
            // and committed.
            grid.SelectedGridItem = entry;
            object view = GridView(grid);
            object box = TestEnv.Field<object>(view, "grid_textbox");
            // DeclaredOnly limits the lookup to a Text property declared on the box's own runtime
            // type rather than on its base classes.
            box.GetType().GetProperty("Text", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .SetValue(box, text);
            // TrySetEntry is the grid view's private commit step. A string the converter rejects
            // does not throw here; it ends up as a message box, which TestEnv's idle handler
            // closes and records in Messages.
            view.GetType().GetMethod("TrySetEntry", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view, new object[] { entry, text });
        }

        /// <summary>
        /// Assert.IsType checks that the grid shows a U60Properties object and returns it typed. It
        /// fails the test if nothing or another kind of object is selected.
        /// </summary>
        private static U60Properties Properties(LonWorksInterfaces form)
        {
            return Assert.IsType<U60Properties>(Grid(form).propertyGrid.SelectedObject);
        }

        /// <summary>
        /// While ShowDetached is off, the attached LON14 is listed and the detached LON15 is not.
        /// The menu is toggled twice so that both directions are checked.
        /// </summary>
        [Fact]
        public void StartListsAttachedU60InterfacesAndRefreshRereadsThem()
        {
            using (LonWorksInterfaces form = Start())
            {
                Assert.Contains("LON14", Names(form));
                Assert.DoesNotContain("LON15", Names(form));
                Select(form, "LON14");
                Assert.Equal(Resources.RM_Ready, Status(form));
                Assert.Equal("COM4", Properties(form).U60_COMPort);
                Assert.Equal("FT-10", Properties(form).U60_Transceiver);

                Click(form, "menuShowDetached");
                Assert.Contains("LON15", Names(form));
                Click(form, "menuShowDetached");
                Assert.DoesNotContain("LON15", Names(form));

                // Marks the device on COM5 as attached in a copy of the data file; the refresh
                // below is then expected to list it as LON15.
                string devices = UseDevicesFile("COM5", "attached", "true");
                try
                {
                    // The selected item is kept so the test can show that the refresh builds new
                    // list items (NotSame) and still selects LON14 again by name.
                    ListViewItem before = List(form).SelectedItems[0];
                    Click(form, "menuRefresh");
                    Assert.Contains("LON15", Names(form));
                    Assert.Equal("LON14", List(form).SelectedItems[0].Text);
                    Assert.NotSame(before, List(form).SelectedItems[0]);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(LdvInterface.DEVICES_FILE_VARIABLE, null);
                    File.Delete(devices);
                }
            }
        }

        [Fact]
        public void BufferEditedTypedOrExpandedIsKeptOnTheDevice()
        {
            try
            {
                using (LonWorksInterfaces form = Start())
                {
                    Select(form, "LON14");
                    PropertyGrid grid = Grid(form).propertyGrid;
                    TypeIn(grid, Entry(grid, "U60_ApplicationBufferInput"), "5,66");
                    Assert.Equal(5, Properties(form).U60_ApplicationBufferInput.Count);
                    Assert.Equal((ushort) 1254, Properties(form).U60_RequiredMemory);

                    TestEnv.Messages.Clear();
                    // Three comma-separated parts do not match the Count,Size form, so the text is
                    // rejected and exactly one parse message is recorded.
                    TypeIn(grid, Entry(grid, "U60_ApplicationBufferInput"), "4,64,1");
                    Assert.Contains("Failed to parse Text(\"4,64,1\" expected text in format \"Count,Size\".",
                        TestEnv.Messages.Single());

                    // A configuration that does not fit is refused with the stand-in's reason.
                    TestEnv.Messages.Clear();
                    TypeIn(grid, Entry(grid, "U60_NetworkBufferInput"), "191,255");
                    Assert.Contains(LdvCode.LDV_BUFFER_MEMORY_EXCEEDED.ToDescription(), TestEnv.Messages.Single());
                    Assert.Equal(7, Properties(form).U60_NetworkBufferInput.Count);

                    // Expanding the output entry creates its sub-rows. PriorityCount is found by
                    // descriptor name because its label is the localized RM_PriorityCount text.
                    GridItem output = Entry(grid, "U60_NetworkBufferOutput");
                    output.Expanded = true;
                    GridItem priorityCount = output.GridItems.Cast<GridItem>().Single(row => row.PropertyDescriptor.Name == "PriorityCount");
                    Assert.Equal(Resources.RM_PriorityCount, priorityCount.Label);
                    TypeIn(grid, priorityCount, "2");
                    Assert.Equal(2, Properties(form).U60_NetworkBufferOutput.PriorityCount);
                    output = Entry(grid, "U60_NetworkBufferOutput");
                    Assert.Equal("Count: 2, Size: 66, " + Resources.RM_PriorityCount + ": 2",
                        output.GetType().GetProperty("ValueText").GetValue(output));
                }

                // A second window reads LON14 again, which shows that the typed and expanded edits
                // were stored on the device and not only in the first window's objects.
                using (LonWorksInterfaces form = Start())
                {
                    Select(form, "LON14");
                    Assert.Equal(5, Properties(form).U60_ApplicationBufferInput.Count);
                    Assert.Equal(2, Properties(form).U60_NetworkBufferOutput.PriorityCount);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so that later tests do not see LON14's
                // changed buffers.
                LdvInterface.RepairBufferConfig("LON14");
            }
        }

        [Fact]
        public void RenameAndDescribeInTheGrid()
        {
            using (LonWorksInterfaces form = Start())
            {
                Select(form, "LON14");
                U60Properties properties = Properties(form);
                PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(properties);
                try
                {
                    // Values are set through the TypeDescriptor descriptors, the same route a grid
                    // edit takes.
                    descriptors["U60_Name"].SetValue(properties, "LON14 Bench");
                    descriptors["U60_Description"].SetValue(properties, "Bench U60");
                    Assert.Equal("LON14 Bench", List(form).SelectedItems[0].Text);
                    Assert.Equal("Bench U60", List(form).SelectedItems[0].ToolTipText);
                    Assert.Equal(Resources.RM_Ready, Status(form));
                    // Find must locate the definition under its new name, which shows that the
                    // rename and the description reached the stored configuration.
                    Assert.Equal("Bench U60", U60DataConfig.Find("LON14 Bench").Description);
                }
                finally
                {
                    // Put back even if an assertion failed, so that the other tests still find
                    // LON14 with its usual description.
                    descriptors["U60_Description"].SetValue(properties, "U60 Network Interface");
                    descriptors["U60_Name"].SetValue(properties, "LON14");
                }
            }
        }

        [Fact]
        public void DiagnosticsReachTheStandInWithTheDeviceName()
        {
            using (LonWorksInterfaces form = Start())
            {
                AssertDiagnostics(form, "LON14", "U60");
            }
        }

        [Fact]
        public void RemoveDetachedInterface()
        {
            // Turning the skip setting off makes removal ask for confirmation. The handler queued
            // below answers that box with Yes.
            Settings.Default.SkipWarningOnRemove = false;
            // KeepDefinition recreates LON15's registry key after the test if the removal deleted
            // it.
            KeepDefinition("LON15", () =>
            {
                using (LonWorksInterfaces form = Start())
                {
                    Click(form, "menuShowDetached");
                    Select(form, "LON15");
                    TestEnv.OnNextDialog<SkippableMessageBox>(box => box.DialogResult = DialogResult.Yes);
                    Click(form, "menuRemove");
                    Assert.DoesNotContain("LON15", Names(form));
                    Assert.False(DevInterfaceDataConfig.DeviceKeyExists("LON15"));
                }
            });
        }
    }
}
