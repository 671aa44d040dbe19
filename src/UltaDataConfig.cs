using System;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A USB ("Ulta") network interface, known by its serial number.
    /// </summary>
    internal sealed class UltaDataConfig : UsbDeviceDataConfig
    {
        private const string KEY_SERIAL_NUMBER = "Serial Number";

        private readonly string serialNumber;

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
                serialNumber = Convert.ToString(key.GetValue(KEY_SERIAL_NUMBER, string.Empty));
            }
        }

        public string SerialNumber
        {
            get { return DeviceConfig != null ? DeviceConfig.SerialNumber : serialNumber; }
        }
    }
}
