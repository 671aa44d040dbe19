using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Device interface information for an IP-852 interface.
    /// </summary>
    internal class Ip852DevInterfaceInfo : DevInterfaceInfo
    {
        /// <summary>
        /// 180000 ms is 3 minutes. After that the timer aborts the test.
        /// </summary>
        protected const int WATCHDOG_TIMEOUT = 180000;

        private System.Timers.Timer testTimer = null;

        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StartIP852Test")]
        protected static extern bool StartIp852Test(String pName, String pAddress, uint port);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StopIP852Test")]
        protected static extern bool StopIp852Test();
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "AbortIP852Test")]
        protected static extern bool AbortIp852Test();

        public Ip852DevInterfaceInfo(Ip852DataConfig ip852DataConfig)
            : base(ip852DataConfig, LonWorksInterfaces.AppImage.Ip852Interface)
        {
            string desc = ip852DataConfig.Description;
            Description = !string.IsNullOrEmpty(desc) ? desc : Ip852DataConfig.DEFAULT_DESC;
        }

        [ReadOnly(true)]
        public Ip852DataConfig LWIPData { get { return DataConfig as Ip852DataConfig; } }

        [ReadOnly(true)]
        public override LdvFeatureFlags Features {
            get { return LdvFeatureFlags.Test | LdvFeatureFlags.Cancel | LdvFeatureFlags.Remove; }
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
                if (!StartIp852Test(LWIPData.Name, LWIPData.Address, LWIPData.Port))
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
            // The watchdog is disarmed first so it cannot abort a test that has already finished.
            StopTimer();

            if (!TestInProgress)
                return;

            try
            {
                StopIp852Test();
            }
            catch (Exception ex)
            {
                App.ShowError("Failed to stop test.\nError: " + ex.Message);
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
                AbortIp852Test();
            }
        }
    }
}
