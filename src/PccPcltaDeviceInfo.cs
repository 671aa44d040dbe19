using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The configuration of one PCC/PCLTA card as the adapter DLL lists and saves it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class PccPcltaDeviceInfo
    {
        public const int MAX_PATH = 260;

        /// <summary>
        /// False for a card disabled in the driver; such a card is not listed.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enabled;

        public PccPcltaNiApplication NiApplication;

        [MarshalAs(UnmanagedType.Bool)]
        public bool AutomaticFlushCancel;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
        public string SystemImagePath = "";

        public PccPcltaDeviceInfo()
        {
        }

        public PccPcltaDeviceInfo(PDevLonCfg unmanaged)
        {
            Enabled = unmanaged.Enabled;
            NiApplication = unmanaged.NiApplication;
            AutomaticFlushCancel = unmanaged.AutomaticFlushCancel;
            SystemImagePath = unmanaged.SystemImagePath;
        }
    }
}
