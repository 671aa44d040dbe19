using System;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A USB network interface: its definition, and the configuration that ReadData reads from
    /// the device through the OpenLDV driver.
    /// </summary>
    internal sealed class UltaDataConfig : DevInterfaceDataConfig
    {
        private const string KEY_SERIAL_NUMBER = "Serial Number";

        public static UltaDataConfig Find(string name)
        {
            return new UltaDataConfig(name);
        }

        private UltaDataConfig(string name)
            : base(name)
        {
            // The definition keeps the device's serial number, so that it is known also while the
            // device is detached.
            using (RegistryKey key = OpenMyDeviceKey(false))
            {
                SerialNumber = Convert.ToString(key.GetValue(KEY_SERIAL_NUMBER, string.Empty));
            }
        }

        public string SerialNumber { get; private set; }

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
                LdvLog.Trace(LdvLogType.Error, "Failed to read the \"{0}\" USB interface.  Error: {1} ({1:D})", Name, code);
                return false;
            }

            SerialNumber = config.SerialNumber;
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
        /// Writes the buffer configuration to the device and reads back what it keeps.
        /// </summary>
        public LdvCode WriteBuffers(BufferConfig bufferConfig)
        {
            LdvCode code = LdvInterface.WriteBufferConfig(Name, bufferConfig);
            ReadData();
            return code;
        }

        public LdvCode RepairBuffers()
        {
            return LdvInterface.RepairBufferConfig(Name);
        }
    }
}
