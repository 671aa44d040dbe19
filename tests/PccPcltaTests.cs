/*
 * Runs the main window against the adapter library PccPcltaAdapter.dll and checks listing,
 * property editing, validation and diagnostics for the cards it reports. After property changes,
 * the last adapter call is read from the library's StubLastCall export to see which values reached
 * the card. Each test creates and disposes its own window. Helpers select a card so the property
 * grid rebuilds its PccPcltaProperties object from the card.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// The PCC/PCLTA cards through the main window: the adapter stand-in has two cards, the second
    /// one disabled.
    /// </summary>
    public class PccPcltaTests
    {
        /// <summary>
        /// Returns a pointer to an ANSI string that describes the last adapter call.
        /// </summary>
        [DllImport("PccPcltaAdapter.dll", EntryPoint = "StubLastCall")]
        private static extern IntPtr AdapterLastCall();

        /// <summary>
        /// PtrToStringAnsi copies the string, so each read reflects the call made just before it.
        /// </summary>
        private static string LastAdapterCall { get { return Marshal.PtrToStringAnsi(AdapterLastCall()); } }

        public PccPcltaTests()
        {
            TestEnv.Init();
        }

        private static ListView List(LonWorksInterfaces f)
        {
            return TestEnv.Field<LonWorksInterfacesPane>(f, "lonWorksInterfacesPane").interfacesList;
        }

        private static PropertyGrid Grid(LonWorksInterfaces f)
        {
            return TestEnv.Field<LonWorksInterfacesPane>(f, "lonWorksInterfacesPane").propertiesFormControl1.propertyGrid;
        }

        /// <summary>Selects the card (again) and returns the grid's object, read from the card.</summary>
        private static PccPcltaProperties SelectCard(LonWorksInterfaces f, string name)
        {
            ListView list = List(f);
            // Clearing first makes reselecting the same card a real selection change, so the grid
            // object is recreated and reads the card's current values.
            list.SelectedItems.Clear();
            list.Items[name].Selected = true;
            Application.DoEvents();
            // The cast fails if the selected item is not a PCC/PCLTA card.
            return (PccPcltaProperties) Grid(f).SelectedObject;
        }

        private static void Click(LonWorksInterfaces f, string menu)
        {
            TestEnv.Field<MenuItem>(f, menu).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void StartListsTheEnabledCardByItsDriverName()
        {
            using (var f = new LonWorksInterfaces())
            {
                f.Show();
                ListView list = List(f);
                // Only the enabled card is listed, under its driver name LON1.
                Assert.True(list.Items.ContainsKey("LON1"));
                Assert.False(list.Items.ContainsKey("LON2"));
                // The tooltip is built from the model, the localized version label and the
                // firmware version.
                Assert.Equal("PCLTA-21 " + LonWorksInterfaces.RM.GetString("PCCPCLTA_Version") + " 2.10",
                    list.Items["LON1"].ToolTipText);
            }

            // A name that the driver has no definition for keeps the name given.
            Assert.Equal("LON9", PccPcltaDataConfig.Find("LON9").Name);
        }

        [Fact]
        public void EditsReachTheCardAndReadBack()
        {
            string lnsVersion = App.LnsVersion;
            using (var f = new LonWorksInterfaces())
            {
                f.Show();
                PccPcltaProperties props = SelectCard(f, "LON1");
                Assert.Equal("LON1", props.PCCPCLTA_Name);

                // The transceiver, NI application and flush setting are saved at once. The grid
                // sets the transceiver from its description.
                PropertyDescriptor transceiver = TypeDescriptor.GetProperties(props)["PCCPCLTA_Transceiver"];
                // Going through the property descriptor's converter sets the value the way the
                // grid does from the displayed text.
                transceiver.SetValue(props, transceiver.Converter.ConvertFromString("TP-1250"));
                // The change is sent at once to card index 0, with transceiver ID 3 for TP-1250.
                Assert.StartsWith("PccPclta_SetTxParams(0, TransceiverId=0x03", LastAdapterCall);
                props.PCCPCLTA_AutomaticFlushCancel = true;
                props.PCCPCLTA_NiApplication = PccPcltaNiApplication.UserSetting;
                // These two settings are also sent at once, through the same SetTxParams call.
                Assert.StartsWith("PccPclta_SetTxParams(0,", LastAdapterCall);

                // The rest when a menu opens.
                props.PCCPCLTA_SystemImagePath = new FilePath("/opt/images/custom.nbi");
                props.PCCPCLTA_TransceiverParams = "01 02 03 04 05 06 07";
                Assert.True(props.PccPcltaDevInfo.IsDirty);
                // Selecting the File menu is enough to flush the pending changes to the card and
                // clear the dirty flag.
                TestEnv.Field<MenuItem>(f, "menuFile").PerformSelect();
                Assert.Contains("TransceiverParams=01 02 03 04 05 06 07", LastAdapterCall);
                Assert.False(props.PccPcltaDevInfo.IsDirty);

                // Reselecting rebuilds the properties from the card, so the reads below check what
                // the card stored.
                props = SelectCard(f, "LON1");
                Assert.Equal(PccPcltaTransceiverId.TP1250, props.PCCPCLTA_Transceiver);
                Assert.Equal(3, props.PCCPCLTA_TransceiverId);
                Assert.True(props.PCCPCLTA_AutomaticFlushCancel);
                Assert.Equal(PccPcltaNiApplication.UserSetting, props.PCCPCLTA_NiApplication);
                Assert.Equal("/opt/images/custom.nbi", props.PCCPCLTA_SystemImagePath.Path);
                Assert.Equal("01 02 03 04 05 06 07", props.PCCPCLTA_TransceiverParams);

                // The VNI MIP image without LNS: a warning, and no test.
                var warning = TestEnv.Field<ToolStripStatusLabel>(f, "otherToolStripStatusLabel");
                // With the LNS install key removed, choosing VNI MIP shows the warning and
                // disables the test command; the finally block recreates the key with only its
                // Version value.
                Registry.LocalMachine.DeleteSubKeyTree(App.LNS_INSTALL_KEY);
                try
                {
                    props.PCCPCLTA_NiApplication = PccPcltaNiApplication.VniMip;
                    Assert.True(warning.Visible);
                    Assert.Equal(LonWorksInterfaces.RM.GetString("PCCPCLTA_VniMipWarning"), warning.ToolTipText);
                    Assert.False(TestEnv.Field<MenuItem>(f, "menuTest").Enabled);
                }
                finally
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(App.LNS_INSTALL_KEY))
                        key.SetValue("Version", lnsVersion);
                }

                // Once the key is back, choosing Layer 5 MIP and FT-10 must leave the warning
                // hidden.
                props.PCCPCLTA_NiApplication = PccPcltaNiApplication.Layer5Mip;
                props.PCCPCLTA_Transceiver = PccPcltaTransceiverId.FT10;
                Assert.False(warning.Visible);
            }
        }

        [Fact]
        public void BadTransceiverParamsAreRefused()
        {
            using (var f = new LonWorksInterfaces())
            {
                f.Show();
                PccPcltaProperties props = SelectCard(f, "LON1");
                // The current value and message count are saved to check that refused input
                // changes neither the card data nor the pending state.
                string before = props.PCCPCLTA_TransceiverParams;
                int messages = TestEnv.Messages.Count;
                // Three bytes, where seven were accepted earlier, and a non-hex byte are each
                // refused with one message.
                props.PCCPCLTA_TransceiverParams = "01 02 03";
                props.PCCPCLTA_Layer1Timing = "ZZ 00 00 00 00";
                Assert.Equal(messages + 2, TestEnv.Messages.Count);
                Assert.Equal(before, props.PCCPCLTA_TransceiverParams);
                // Refused values do not mark the info dirty, so nothing is written when the next
                // menu opens.
                Assert.False(props.PccPcltaDevInfo.IsDirty);
            }
        }

        [Fact]
        public void DiagnosticsReachTheCardByIndex()
        {
            using (var f = new LonWorksInterfaces())
            {
                f.Show();
                // A card must be selected for the test command to be enabled.
                SelectCard(f, "LON1");
                Assert.True(TestEnv.Field<MenuItem>(f, "menuTest").Enabled);

                Click(f, "menuTest");
                // Each diagnostics command passes the card's index, 0 for LON1, rather than its
                // name.
                Assert.Equal("StartPccPcltaTest(0)", TestEnv.LastDiagCall);
                Click(f, "menuTestStop");
                Assert.Equal("AbortPccPcltaTest(0)", TestEnv.LastDiagCall);
                Click(f, "menuComm");
                Assert.Equal("StartPccPcltaComm(0)", TestEnv.LastDiagCall);
                Click(f, "menuCommQuit");
                Assert.Equal("QuitPccPcltaComm(0)", TestEnv.LastDiagCall);
                Click(f, "menuService");
                Assert.Equal("PccPcltaServicePin(0)", TestEnv.LastDiagCall);
                Click(f, "menuReset");
                Assert.Equal("PccPcltaReset(0)", TestEnv.LastDiagCall);

                // Restart asks for confirmation first, so whatever form opens next is answered
                // Yes.
                TestEnv.OnNextDialog<Form>(form => form.DialogResult = DialogResult.Yes);
                Click(f, "menuRestart");
                Assert.Equal("PccPcltaRestart(0)", TestEnv.LastDiagCall);
            }
        }
    }
}
