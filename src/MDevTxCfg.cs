namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A card's transceiver configuration in managed form, shown and edited in the property grid.
    /// The grid keeps a reference to it, so a new configuration is copied in with Assign.
    /// </summary>
    internal class MDevTxCfg
    {
        public PccPcltaTransceiverId Transceiver;
        public PccPcltaTransceiverType TransceiverType;
        public PccPcltaTransceiverBitRate BitRate;
        public byte[] TransceiverParams = new byte[DevTxCfg.TX_PARAMS_LEN];
        public byte[] Layer1Timing = new byte[DevTxCfg.LAYER1_TIMING_LEN];

        public void Assign(MDevTxCfg other)
        {
            Transceiver = other.Transceiver;
            TransceiverType = other.TransceiverType;
            BitRate = other.BitRate;
            TransceiverParams = (byte[]) other.TransceiverParams.Clone();
            Layer1Timing = (byte[]) other.Layer1Timing.Clone();
        }
    }
}
