using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Device interface information for a remote network interface.
    /// </summary>
    internal class RniDevInterfaceInfo : DevInterfaceInfo
    {
        /// <summary>
        /// 180000 ms is 3 minutes. After that the timer aborts the test.
        /// </summary>
        protected const int WATCHDOG_TIMEOUT = 180000;      //The test wont run for more than 3 minutes
        protected const int LDVX_SVCPIN_STEPS = 20;
        protected const int LDVX_NUMTESTS = 25;

        public bool ResetCounts = false;

        private System.Timers.Timer testTimer = null;

        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StartRNITest")]
        protected static extern bool StartRniTest(String pName, String pAddress, uint port, bool bProtocolAnalyzerType, bool bResetCounts);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StopRNITest")]
        protected static extern bool StopRniTest();
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "AbortRNITest")]
        protected static extern bool AbortRniTest();

        public RniDevInterfaceInfo(RniDataConfig rniDataConfig)
            : base(rniDataConfig, rniDataConfig.IsLonScanner ? LonWorksInterfaces.AppImage.LonScannerInterface : LonWorksInterfaces.AppImage.RniInterface)
        {
            string desc = rniDataConfig.Description;
            Description = !string.IsNullOrEmpty(desc)
                ? desc
                : (rniDataConfig.IsLonScanner ? "LonScanner Interface" : "RNI Interface");
        }

        public RniDevInterfaceInfo(string name)
            : this(RniDataConfig.Find(name))
        {
        }

        [ReadOnly(true)]
        public RniDataConfig RniData { get { return DataConfig as RniDataConfig; } }

        [ReadOnly(true)]
        public override LdvFeatureFlags Features {
            get { return LdvFeatureFlags.Test | LdvFeatureFlags.Cancel
                       | LdvFeatureFlags.Remove | LdvFeatureFlags.ProgressBar; }
        }

        public override int GetMaxNumberTest()
        {
            return LDVX_NUMTESTS;
        }

        public override bool Test()
        {
            // One-shot watchdog that is started before the native call, so a test that never
            // finishes still gets aborted. It fires on the window's thread, where TestComplete and
            // KillTest also run.
            testTimer = new System.Timers.Timer(WATCHDOG_TIMEOUT);
            testTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnAbortTest);
            testTimer.AutoReset = false;
            testTimer.SynchronizingObject = DevInterfaceInfo.DiagnosticWindow;
            testTimer.Enabled = true;

            DevInterfaceInfo.DiagnosticWindow.AddLine(1);
            try
            {
                // A failure, thrown or returned, is reported here. TestInProgress is not set in
                // that case, so a later complete or kill skips the native stop or abort.
                if (!StartRniTest(RniData.Name, RniData.Address, RniData.Port, RniData.IsLonScanner, ResetCounts))
                    throw new InvalidOperationException("The test did not start.");
            }
            catch (Exception ex)
            {
                // The watchdog of a test that did not start must not abort a later one.
                StopTimer();
                App.ShowError("Failed to start test.\nError: " + ex.Message);
                return false;
            }
            TestInProgress = true;
            return true;
        }

        public override void TestComplete()
        {        
            // The watchdog is disarmed before anything else so it cannot fire and abort a test
            // that has already finished.
            StopTimer();

            if (!TestInProgress)
                return;

            try
            {
                StopRniTest();
            }
            catch (Exception ex)
            {
                App.ShowError("Failed to stop test.\nError: " + ex.Message);
                // TestInProgress stays true when the stop fails, so a later TestComplete or
                // KillTest tries again.
                return;
            }

            TestInProgress = false;
            DevInterfaceInfo.DiagnosticWindow.AddLine(1);
        }

        public override void KillTest()
        {
            StopTimer();

            if (!TestInProgress)
                return;

            // The abort runs on its own thread, and after a short pause the test is marked
            // finished whether or not the abort has returned.
            System.Threading.Thread myThread = new System.Threading.Thread(AbortThreadFunction);
            myThread.Start();
            System.Threading.Thread.Sleep(100);

            TestInProgress = false;
        }

        private void StopTimer()
        {
            if (testTimer != null)
            {
                testTimer.Dispose();
                testTimer = null;
            }
        }
        
        public override bool SetTransceiverID(int xID)
        {
            // Only the low byte is compared and stored, so IDs above 255 wrap around.
            if ((byte)RniData.TransceiverId != (byte)xID)
            {
                RniData.TransceiverId = (LdvTransceiverId)(byte)xID; 
            }         
            return true;
        }

        /// <summary>
        /// Runs on the UI thread, through the timer's SynchronizingObject.
        /// </summary>
        private void OnAbortTest(object source, ElapsedEventArgs e)
        {
            using (new WaitCursor())
            {
                KillTest();
            }
        }

        public void AbortThreadFunction()
        {
            using (new WaitCursor())
            {
                AbortRniTest();
            }
        }
    }
}
