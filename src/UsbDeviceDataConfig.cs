namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A network interface that is a USB device (USB or U60): its definition, and the
    /// configuration that ReadData reads from the device through the OpenLDV driver.
    /// </summary>
    internal abstract class UsbDeviceDataConfig : DevInterfaceDataConfig
    {
        protected UsbDeviceDataConfig(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The configuration last read from the device, or null.
        /// </summary>
        protected LdvDeviceConfig DeviceConfig { get; private set; }

        /// <summary>
        /// The transceiver that the device reports.
        /// </summary>
        public LdvTransceiverId DeviceTransceiverId { get; private set; }

        public BufferConfig Buffers { get; private set; }

        /// <summary>
        /// The device's on-chip buffer memory in bytes.
        /// </summary>
        public ushort BufferMemory { get; private set; }

        /// <summary>
        /// Reads the device's configuration; false when the device cannot be read (detached or in
        /// use).
        /// </summary>
        public bool ReadData()
        {
            LdvDeviceConfig config;
            LdvCode code = LdvInterface.ReadDeviceConfig(Name, out config);
            if (code != LdvCode.LDV_OK)
            {
                LdvLog.Trace(LdvLogType.Error, "Failed to read the \"{0}\" network interface.  Error: {1} ({1:D})", Name, code);
                return false;
            }

            DeviceConfig = config;
            DeviceTransceiverId = config.TransId;
            Buffers = config.Buffers;
            BufferMemory = config.BufferMemory;
            return true;
        }

        /// <summary>
        /// Checks a buffer configuration against this device; memoryRequired is set also when it
        /// does not fit.
        /// </summary>
        public LdvCode ValidateBuffers(ref BufferConfig bufferConfig, out ushort memoryRequired)
        {
            return LdvInterface.ValidateBufferConfig(Name, ref bufferConfig, out memoryRequired);
        }

        /// <summary>
        /// The memory that the current buffer configuration needs.
        /// </summary>
        public ushort RequiredMemory
        {
            get
            {
                BufferConfig buffers = Buffers.Clone();
                ushort memoryRequired;
                ValidateBuffers(ref buffers, out memoryRequired);
                return memoryRequired;
            }
        }

        /// <summary>
        /// Writes the buffer configuration to the device and reads back what it keeps.
        /// </summary>
        public LdvCode WriteBuffers(BufferConfig bufferConfig)
        {
            LdvCode code = LdvInterface.WriteBufferConfig(Name, bufferConfig);
            ReadData();
            return code;
        }

        /// <summary>
        /// Restores the device's default buffer configuration.
        /// </summary>
        public LdvCode RepairBuffers()
        {
            return LdvInterface.RepairBufferConfig(Name);
        }
    }
}
