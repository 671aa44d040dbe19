namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A U60 network interface, known by its COM port.
    /// </summary>
    internal sealed class U60DataConfig : UsbDeviceDataConfig
    {
        public static U60DataConfig Find(string name)
        {
            return new U60DataConfig(name);
        }

        private U60DataConfig(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The COM port that the device reports, or null before ReadData.
        /// </summary>
        public string ComPort
        {
            get { return DeviceConfig != null ? DeviceConfig.ComPort : null; }
        }
    }
}
