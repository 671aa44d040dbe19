/*
 * Wraps one U60 interface for the interface list. Its image and description come from the data
 * configuration, Features says which diagnostic commands apply, and each command calls an export
 * of a native diagnostics library with the device name and a window handle. Every call goes
 * through Diagnose, which turns a false return or an exception into an error message. Test and
 * KillTest keep TestInProgress in step, so a stop is only sent after a start succeeded.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Device interface information for a U60 network interface. The diagnostics run in the
    /// diagnostics DLL, which reports to the window hWnd.
    /// </summary>
    internal class U60DevInterfaceInfo : DevInterfaceInfo
    {
        /// <summary>
        /// Passed with every native call so the library can report to that window.
        /// </summary>
        private readonly IntPtr hWnd;

        /// <summary>
        /// All seven exports share one signature, a device name and a window handle returning
        /// success, which lets Diagnose take any of them as the same delegate type.
        /// </summary>
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60Wink")]
        protected static extern bool U60Wink(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60StartTest")]
        protected static extern bool U60StartTest(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60StopTest")]
        protected static extern bool U60StopTest(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60Comm")]
        protected static extern bool U60Comm(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60QuitComm")]
        protected static extern bool U60QuitComm(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60ServicePin")]
        protected static extern bool U60ServicePin(string pName, IntPtr hWnd);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "U60Reset")]
        protected static extern bool U60Reset(string pName, IntPtr hWnd);

        /// <summary>
        /// The image reflects IsAttached at construction time, and an empty or null device
        /// description falls back to "U60 Interface".
        /// </summary>
        public U60DevInterfaceInfo(IntPtr hWnd, U60DataConfig u60DataConfig)
            : base(u60DataConfig, u60DataConfig.IsAttached
                ? LonWorksInterfaces.AppImage.UsbInterface
                : LonWorksInterfaces.AppImage.UsbDetached)
        {
            this.hWnd = hWnd;
            string desc = u60DataConfig.Description;
            Description = !string.IsNullOrEmpty(desc) ? desc : "U60 Interface";
        }

        [ReadOnly(true)]
        public U60DataConfig U60Data { get { return DataConfig as U60DataConfig; } }

        /// <summary>
        /// An attached interface offers the diagnostics; a detached one can only be removed.
        /// </summary>
        [ReadOnly(true)]
        public override LdvFeatureFlags Features
        {
            get
            {
                // Evaluated on each read rather than stored, so the offered commands follow
                // IsAttached at the time of the query.
                return U60Data.IsAttached
                    ? LdvFeatureFlags.Wink | LdvFeatureFlags.Test | LdvFeatureFlags.Cancel | LdvFeatureFlags.Comm
                      | LdvFeatureFlags.ServicePin | LdvFeatureFlags.Reset
                    : LdvFeatureFlags.Remove;
            }
        }

        public override void Wink()
        {
            Diagnose(U60Wink, "wink");
        }

        public override bool Test()
        {
            // TestInProgress becomes true only when the start call succeeded, so after a failed
            // start KillTest has nothing to stop.
            TestInProgress = Diagnose(U60StartTest, "start test");
            return TestInProgress;
        }

        public override void TestComplete()
        {
            // Clears the flag without any native call, so a later KillTest sends no stop.
            TestInProgress = false;
        }

        public override void KillTest()
        {
            // A stop is sent only while a test is in progress. If the stop call fails, the flag
            // stays set and a later KillTest sends the stop again.
            if (TestInProgress && Diagnose(U60StopTest, "stop test"))
            {
                TestInProgress = false;
            }
        }

        public override bool Comm()
        {
            // Unlike Wink, QuitConfig, Service and Reset, Comm passes the success result on to its
            // caller.
            return Diagnose(U60Comm, "start communication");
        }

        public override void QuitConfig()
        {
            Diagnose(U60QuitComm, "quit communication");
        }

        public override void Service()
        {
            Diagnose(U60ServicePin, "wait for a service pin");
        }

        public override void Reset()
        {
            Diagnose(U60Reset, "reset");
        }

        /// <summary>
        /// Runs one diagnostics call for this device; a failure is shown and gives false.
        /// </summary>
        private bool Diagnose(Func<string, IntPtr, bool> call, string action)
        {
            try
            {
                // The method group becomes the delegate, so this runs the native export with the
                // device's current name and the stored handle. A library or entry point that
                // cannot be loaded throws, and the catch below handles it.
                if (call(U60Data.Name, hWnd))
                {
                    return true;
                }
                // The action completes the sentence, for example "Failed to reset on the "U60-1"
                // U60 interface."
                App.ShowError("Failed to {0} on the \"{1}\" U60 interface.", action, U60Data.Name);
            }
            catch (Exception ex)
            {
                App.ShowError("Failed to {0} on the \"{1}\" U60 interface.\nError: {2}", action, U60Data.Name, ex.Message);
            }
            // Both failure paths end here after their message, so callers only need the boolean.
            return false;
        }
    }
}
