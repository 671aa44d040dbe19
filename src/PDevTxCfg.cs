using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A card's transceiver configuration as PccPclta_GetDeviceConfig fills it; same layout as
    /// DevTxCfg.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class PDevTxCfg
    {
        public byte TransceiverId;
        public byte TransceiverType;
        public byte BitRate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DevTxCfg.TX_PARAMS_LEN)]
        public byte[] TransceiverParams = new byte[DevTxCfg.TX_PARAMS_LEN];

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DevTxCfg.LAYER1_TIMING_LEN)]
        public byte[] Layer1Timing = new byte[DevTxCfg.LAYER1_TIMING_LEN];
    }
}
