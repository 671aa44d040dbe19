/*
 * Wraps one USB network interface for the panel. The constructor picks the attached or detached
 * image and a fallback description, and Features offers the diagnostics only while the device is
 * attached. Each diagnostic goes through Diagnose, which calls one export of the diagnostics DLL
 * with the device name and the stored window handle; a false return or an exception becomes an
 * error message. Test, KillTest and TestComplete share the TestInProgress flag. The two static
 * buffer methods act on the device of the open buffer dialog and return LDV_NOT_OPEN when no
 * dialog is open.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Device interface information for a USB network interface. The diagnostics run in the
    /// diagnostics DLL, which reports to the window hWnd.
    /// </summary>
    internal class UltaDevInterfaceInfo : DevInterfaceInfo
    {
        /// <summary>
        /// The window that the DLL reports to; it is kept from construction and passed unchanged to
        /// every export.
        /// </summary>
        private readonly IntPtr hWnd;

        /// <summary>
        /// Every export has the same (name, window) signature, so each one fits Diagnose's
        /// Func&lt;string, IntPtr, bool&gt;; with no CharSet given, the name is marshalled as ANSI.
        /// </summary>
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbWink")]
        protected static extern bool UsbWink(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbStartTest")]
        protected static extern bool UsbStartTest(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbStopTest")]
        protected static extern bool UsbStopTest(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbComm")]
        protected static extern bool UsbComm(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbQuitComm")]
        protected static extern bool UsbQuitComm(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbServicePin")]
        protected static extern bool UsbServicePin(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "UsbReset")]
        protected static extern bool UsbReset(string pName, IntPtr hWnd);

        /// <summary>
        /// The attachment state is read only here to pick the image, while Features reads it again
        /// at every get.
        /// </summary>
        public UltaDevInterfaceInfo(IntPtr hWnd, UltaDataConfig ultaDataConfig)
            : base(ultaDataConfig, ultaDataConfig.IsAttached
                ? LonWorksInterfaces.AppImage.UsbInterface
                : LonWorksInterfaces.AppImage.UsbDetached)
        {
            this.hWnd = hWnd;
            string desc = ultaDataConfig.Description;
            // A null or empty description falls back to "USB Interface".
            Description = !string.IsNullOrEmpty(desc) ? desc : "USB Interface";
        }

        [ReadOnly(true)]
        public UltaDataConfig UltaData { get { return DataConfig as UltaDataConfig; } }

        /// <summary>
        /// An attached interface offers the diagnostics; a detached one can only be removed.
        /// </summary>
        [ReadOnly(true)]
        public override LdvFeatureFlags Features
        {
            get
            {
                return UltaData.IsAttached
                    ? LdvFeatureFlags.Wink | LdvFeatureFlags.Test | LdvFeatureFlags.Cancel | LdvFeatureFlags.Comm
                      | LdvFeatureFlags.ServicePin | LdvFeatureFlags.Reset
                    : LdvFeatureFlags.Remove;
            }
        }

        /// <summary>
        /// Checks a buffer configuration against the device whose buffer configuration dialog is
        /// open.
        /// </summary>
        public static LdvCode ValidateUltaBufferConfig(ref BufferConfig bufferConfig, out ushort memoryRequired)
        {
            // The device comes from the static CurrentEditor, not from the caller; the out value
            // still has to be set before the early return.
            BufCfgEditor editor = BufCfgEditor.CurrentEditor;
            if (editor == null)
            {
                memoryRequired = 0;
                return LdvCode.LDV_NOT_OPEN;
            }
            // The ref parameter lets validation change the caller's configuration, as
            // LdvInterface.ValidateBufferConfig does when it makes the application sizes equal.
            return editor.Device.UltaData.ValidateBuffers(ref bufferConfig, out memoryRequired);
        }

        /// <summary>
        /// Restores the default buffer configuration of the device whose buffer configuration
        /// dialog is open.
        /// </summary>
        public static LdvCode RepairUltaBufferConfig()
        {
            BufCfgEditor editor = BufCfgEditor.CurrentEditor;
            return editor == null ? LdvCode.LDV_NOT_OPEN : editor.Device.UltaData.RepairBuffers();
        }

        public override void Wink()
        {
            Diagnose(UsbWink, "wink");
        }

        public override bool Test()
        {
            // The flag takes the DLL's result, so a start that fails leaves no test marked as
            // running.
            TestInProgress = Diagnose(UsbStartTest, "start test");
            return TestInProgress;
        }

        public override void TestComplete()
        {
            TestInProgress = false;
        }

        public override void KillTest()
        {
            // The stop export is called only while a test runs; a failed stop keeps the flag set,
            // so a later KillTest tries again.
            if (TestInProgress && Diagnose(UsbStopTest, "stop test"))
            {
                TestInProgress = false;
            }
        }

        public override bool Comm()
        {
            return Diagnose(UsbComm, "start communication");
        }

        public override void QuitConfig()
        {
            Diagnose(UsbQuitComm, "quit communication");
        }

        public override void Service()
        {
            Diagnose(UsbServicePin, "wait for a service pin");
        }

        public override void Reset()
        {
            Diagnose(UsbReset, "reset");
        }

        /// <summary>
        /// Runs one diagnostics call for this device; a failure is shown and gives false.
        /// </summary>
        private bool Diagnose(Func<string, IntPtr, bool> call, string action)
        {
            try
            {
                // The name is read at each call, so a renamed interface is addressed by its
                // current name.
                if (call(UltaData.Name, hWnd))
                {
                    return true;
                }
                // For example, a refused wink shows: Failed to wink on the "LON5" USB interface.
                App.ShowError("Failed to {0} on the \"{1}\" USB interface.", action, UltaData.Name);
            }
            catch (Exception ex)
            {
                App.ShowError("Failed to {0} on the \"{1}\" USB interface.\nError: {2}", action, UltaData.Name, ex.Message);
            }
            return false;
        }
    }
}
