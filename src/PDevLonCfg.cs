using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A card's configuration as PccPclta_GetDeviceConfig fills it; same layout as
    /// PccPcltaDeviceInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class PDevLonCfg
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enabled;

        public PccPcltaNiApplication NiApplication;

        [MarshalAs(UnmanagedType.Bool)]
        public bool AutomaticFlushCancel;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = PccPcltaDeviceInfo.MAX_PATH)]
        public string SystemImagePath = "";
    }
}
