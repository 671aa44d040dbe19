using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A card's transceiver configuration as the adapter DLL lists and saves it: the transceiver
    /// ID, the communication type and bit rate bytes, the transceiver parameters and the layer 1
    /// timing bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class DevTxCfg
    {
        public const int TX_PARAMS_LEN = 7;
        public const int LAYER1_TIMING_LEN = 5;

        public byte TransceiverId;
        public byte TransceiverType;
        public byte BitRate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = TX_PARAMS_LEN)]
        public byte[] TransceiverParams = new byte[TX_PARAMS_LEN];

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = LAYER1_TIMING_LEN)]
        public byte[] Layer1Timing = new byte[LAYER1_TIMING_LEN];

        public DevTxCfg()
        {
        }

        public DevTxCfg(PDevTxCfg unmanaged)
        {
            TransceiverId = unmanaged.TransceiverId;
            TransceiverType = unmanaged.TransceiverType;
            BitRate = unmanaged.BitRate;
            TransceiverParams = (byte[]) unmanaged.TransceiverParams.Clone();
            Layer1Timing = (byte[]) unmanaged.Layer1Timing.Clone();
        }
    }
}
