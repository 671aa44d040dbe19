// Stand-in for the OpenLDV driver API (namespace Garmetec.OpenLDV) of the host software. The
// driver itself is not here: the device information of each interface is kept where the driver
// keeps it, in the interface's key under SOFTWARE\LonWorks\DeviceDrivers, so that a rename of the
// key carries it along.
using System;
using System.ComponentModel;
using Garmetec.OpenLDV.ControlPanel;
using Microsoft.Win32;

namespace Garmetec.OpenLDV
{
    /// <summary>
    /// Result codes of the driver calls.
    /// </summary>
    public enum LdvCode
    {
        [Description("Success")]
        LDV_OK = 0,

        [Description("The network interface was not found")]
        LDV_NOT_FOUND = 1,

        [Description("The network interface is not open")]
        LDV_NOT_OPEN = 3,

        [Description("The network interface is in use by another application")]
        LDV_DEVICE_BUSY = 6,

        [Description("The network interface is not attached")]
        LDV_NOT_ATTACHED = 7,

        [Description("Every input and output queue needs at least one buffer")]
        LDV_INVALID_BUF_COUNT = 8,

        [Description("A buffer is smaller than 34 bytes, the smallest that holds a message")]
        LDV_INVALID_BUF_LEN = 9,

        [Description("The buffers need more memory than the network interface has on chip")]
        LDV_BUFFER_MEMORY_EXCEEDED = 10,

        [Description("The application buffer sizes do not match; the larger size is used")]
        LDV_WARNING_APP_BUFFER_SIZE_MISMATCH = 100,
    }

    /// <summary>
    /// Capability bits of a network interface. Caps holds the values, CapsMask tells which bits
    /// are known.
    /// </summary>
    [Flags]
    public enum LdvDeviceCaps : uint
    {
        LDV_DEVCAP_L5 = 1 << 1,
        LDV_DEVCAP_PA = 1 << 2,
        LDV_DEVCAP_XDRIVER = 1 << 3,
        LDV_DEVCAP_SICB = 1 << 4,
        LDV_DEVCAP_LDVEX = 1 << 5,
        LDV_DEVCAP_ALL_STATIC = 0xFFFF,
        LDV_DEVCAP_CURRENTLY_L2 = 1 << 16,
        LDV_DEVCAP_CURRENTLY_L5 = 1 << 17,
        LDV_DEVCAP_CURRENTLY_ATTACHED = 1 << 18,
        LDV_DEVCAP_CURRENTLY_AVAILABLE = 1 << 19,
    }

    public enum LdvAuthenticationType
    {
        Md5Key,
        SecretPhrase,
    }

    /// <summary>
    /// The driver's description of one network interface.
    /// </summary>
    public class LdvDeviceInfo
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public LdvDriverId DriverId { get; set; }
        public LdvTransceiverId TransId { get; set; } = LdvTransceiverId.LDV_TRANSCEIVERID_UNKNOWN;
        public LdvDeviceCaps Caps { get; set; }
        public LdvDeviceCaps CapsMask { get; set; }
    }

    public static partial class LdvInterface
    {
        private const string DEVICES_REGISTRY_KEY = @"SOFTWARE\LonWorks\DeviceDrivers\";
        private const string KEY_NAME = "Name";
        private const string KEY_CLASSID = "ClassID";
        private const string KEY_DESC = "";
        private const string KEY_TRANSID = "Transceiver ID";
        private const string KEY_CAPS = "DeviceCaps";
        private const string KEY_CAPS_MASK = "DeviceCapsMask";

        /// <summary>
        /// Lets a simulated device (USB, U60) set the state bits that only the device knows.
        /// </summary>
        static partial void ReadDeviceState(LdvDeviceInfo info);

        public static LdvCode GetDeviceInfo(string name, out LdvDeviceInfo info)
        {
            info = null;
            if (!DevInterfaceDataConfig.DeviceKeyExists(name))
            {
                // A card may still stand under the name of an earlier name base.
                NameCards();
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name))
            {
                if (key == null)
                {
                    return LdvCode.LDV_NOT_FOUND;
                }

                // The registry may fold the case of key names; the name as it was stored wins
                // while it still names this key.
                string storedName = Convert.ToString(key.GetValue(KEY_NAME, ""));
                info = new LdvDeviceInfo
                {
                    Name = string.Compare(storedName, name, true) == 0 ? storedName : name,
                    Desc = Convert.ToString(key.GetValue(KEY_DESC, "")),
                    DriverId = (LdvDriverId) Convert.ToInt16(key.GetValue(KEY_CLASSID, 0)),
                    TransId = (LdvTransceiverId) Convert.ToByte(key.GetValue(KEY_TRANSID,
                        (int) LdvTransceiverId.LDV_TRANSCEIVERID_UNKNOWN)),
                    Caps = (LdvDeviceCaps) Convert.ToUInt32(key.GetValue(KEY_CAPS, 0)),
                    CapsMask = (LdvDeviceCaps) Convert.ToUInt32(key.GetValue(KEY_CAPS_MASK, 0)),
                };
            }

            ReadDeviceState(info);
            return LdvCode.LDV_OK;
        }

        public static LdvCode SetDeviceInfo(string name, LdvDeviceInfo info)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name, true))
            {
                if (key == null)
                {
                    return LdvCode.LDV_NOT_FOUND;
                }

                key.SetValue(KEY_NAME, name);
                if (info.DriverId != LdvDriverId.LDV_DRIVERID_DONT_CHANGE)
                {
                    key.SetValue(KEY_CLASSID, (int) info.DriverId, RegistryValueKind.DWord);
                }
                key.SetValue(KEY_CAPS, unchecked((int) info.Caps), RegistryValueKind.DWord);
                key.SetValue(KEY_CAPS_MASK, unchecked((int) info.CapsMask), RegistryValueKind.DWord);
            }

            return LdvCode.LDV_OK;
        }
    }
}
