namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The definition of a PCC/PCLTA card, named LON&lt;n&gt; by the card driver, with the card's
    /// configuration as last read from the card.
    /// </summary>
    internal sealed class PccPcltaDataConfig : DevInterfaceDataConfig
    {
        public static PccPcltaDataConfig Find(string name)
        {
            return new PccPcltaDataConfig(name);
        }

        private PccPcltaDataConfig(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The card's configuration; the property grid edits it in place.
        /// </summary>
        public PccPcltaDeviceInfo DeviceCfg { get; set; }

        /// <summary>
        /// The card's transceiver configuration; the property grid edits it in place.
        /// </summary>
        public MDevTxCfg MDeviceTxCfg { get; set; }

        /// <summary>
        /// Reads the definition again; false when the driver no longer has it.
        /// </summary>
        public bool ReadData()
        {
            LdvDeviceInfo info = DeviceInfo;
            if (info == null)
            {
                return false;
            }

            description = info.Desc;
            return true;
        }
    }
}
