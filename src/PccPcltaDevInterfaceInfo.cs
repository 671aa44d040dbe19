using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Device interface information for a PCC/PCLTA card. The card is addressed by its index in
    /// the adapter DLL's list, the diagnostics included.
    /// </summary>
    internal class PccPcltaDevInterfaceInfo : DevInterfaceInfo
    {
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StartPccPcltaTest")]
        protected static extern bool StartPccPcltaTest(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StopPccPcltaTest")]
        protected static extern bool StopPccPcltaTest(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "AbortPccPcltaTest")]
        protected static extern bool AbortPccPcltaTest(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StartPccPcltaComm")]
        protected static extern bool StartPccPcltaComm(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "QuitPccPcltaComm")]
        protected static extern bool QuitPccPcltaComm(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "PccPcltaServicePin")]
        protected static extern bool PccPcltaServicePin(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "PccPcltaReset")]
        protected static extern bool PccPcltaReset(int deviceIdx);
        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "PccPcltaRestart")]
        protected static extern bool PccPcltaRestart(int deviceIdx);

        public PccPcltaDevInterfaceInfo(IntPtr hWnd, int deviceIdx, string name, PccPcltaDeviceInfo deviceCfg,
            MDevTxCfg txCfg)
            : base(FindDataConfig(name), LonWorksInterfaces.AppImage.PccPcltaInterface)
        {
            DeviceIdx = deviceIdx;
            PccPcltaData.DeviceCfg = deviceCfg;
            PccPcltaData.MDeviceTxCfg = txCfg;
            Description = PccPcltaData.Description ?? "";
        }

        /// <summary>
        /// The definition read at start-up under this name, else the driver's definition itself.
        /// </summary>
        private static PccPcltaDataConfig FindDataConfig(string name)
        {
            return LonWorksInterfaces.PcltaDevices.FirstOrDefault(config => string.Compare(config.Name, name, true) == 0)
                   ?? PccPcltaDataConfig.Find(name);
        }

        [ReadOnly(true)]
        public int DeviceIdx { get; private set; }

        [ReadOnly(true)]
        public PccPcltaDataConfig PccPcltaData { get { return DataConfig as PccPcltaDataConfig; } }

        /// <summary>
        /// True while the card's NI application is the VNI MIP image, which only LNS drives.
        /// </summary>
        [ReadOnly(true)]
        public bool IsVniMip
        {
            get { return PccPcltaData.DeviceCfg.NiApplication == PccPcltaNiApplication.VniMip; }
        }

        /// <summary>
        /// The test and the communication mode need the card's own NI application, so a card
        /// that runs the VNI MIP image offers neither.
        /// </summary>
        [ReadOnly(true)]
        public override LdvFeatureFlags Features
        {
            get
            {
                var features = LdvFeatureFlags.ServicePin | LdvFeatureFlags.Reset | LdvFeatureFlags.Restart;
                return IsVniMip
                    ? features
                    : features | LdvFeatureFlags.Test | LdvFeatureFlags.Cancel | LdvFeatureFlags.Comm;
            }
        }

        public override bool Test()
        {
            DevInterfaceInfo.DiagnosticWindow.AddLine(1);
            TestInProgress = Diagnose(StartPccPcltaTest);
            return TestInProgress;
        }

        public override void TestComplete()
        {
            // A stop that fails leaves the test in progress, so a later stop tries again.
            if (TestInProgress && Diagnose(StopPccPcltaTest))
            {
                TestInProgress = false;
                DevInterfaceInfo.DiagnosticWindow.AddLine(1);
            }
        }

        public override void KillTest()
        {
            if (!TestInProgress)
                return;

            Diagnose(AbortPccPcltaTest);
            TestInProgress = false;
        }

        public override bool Comm()
        {
            return Diagnose(StartPccPcltaComm);
        }

        public override void QuitConfig()
        {
            Diagnose(QuitPccPcltaComm);
        }

        public override void Service()
        {
            Diagnose(PccPcltaServicePin);
        }

        public override void Reset()
        {
            Diagnose(PccPcltaReset);
        }

        public override void Restart()
        {
            Diagnose(PccPcltaRestart);
        }

        /// <summary>
        /// Runs one diagnostic on this card; a failure is shown and gives false.
        /// </summary>
        private bool Diagnose(Func<int, bool> diagnostic)
        {
            try
            {
                return diagnostic(DeviceIdx);
            }
            catch (Exception ex)
            {
                App.ShowError(ex);
                return false;
            }
        }
    }
}
