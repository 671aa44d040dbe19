// Stand-in for the USB ("Ulta") and U60 network interfaces behind the OpenLDV driver. The devices
// are simulated from the plain data file devices.xml beside the program (or the file that the
// environment variable OPENLDV_DEVICES names). A definition under SOFTWARE\LonWorks\DeviceDrivers
// names its device by the serial number (USB) or COM port (U60) that it holds. What a device keeps
// in its own memory, the buffer configuration written to it, is kept in its definition's key, so
// that it survives a restart; the data file is only read.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garmetec.OpenLDV.ControlPanel;
using Microsoft.Win32;

namespace Garmetec.OpenLDV
{
    /// <summary>
    /// The configuration that a USB or U60 network interface reports.
    /// </summary>
    internal class LdvDeviceConfig
    {
        public string SerialNumber;
        public string ComPort;
        public LdvTransceiverId TransId;
        public BufferConfig Buffers;
        public ushort BufferMemory;
    }

    public static partial class LdvInterface
    {
        public const string DEVICES_FILE_VARIABLE = "OPENLDV_DEVICES";
        public const string KEY_SERIAL_NUMBER = "Serial Number";
        public const string KEY_COM_PORT = "COM Port";
        private const string KEY_BUFFERS = "Buffer Configuration";

        /// <summary>
        /// The smallest buffer that holds a message.
        /// </summary>
        private const int MIN_BUFFER_SIZE = 34;

        private class SimulatedDevice
        {
            public LdvDriverId DriverId;
            public string SerialNumber;
            public string ComPort;
            public bool Attached;
            public bool InUse;
            public LdvTransceiverId TransId;
            public ushort BufferMemory;
            public BufferConfig Defaults;
        }

        static partial void ReadDeviceState(LdvDeviceInfo info)
        {
            if (info.DriverId != LdvDriverId.LDV_DRIVERID_USBLTA && info.DriverId != LdvDriverId.LDV_DRIVERID_U60)
            {
                return;
            }

            const LdvDeviceCaps state = LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_ATTACHED | LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_AVAILABLE;
            SimulatedDevice device = FindDevice(info.Name);
            info.CapsMask |= state;
            info.Caps &= ~state;
            if (device != null && device.Attached)
            {
                info.Caps |= device.InUse ? LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_ATTACHED : state;
            }
        }

        internal static LdvCode ReadDeviceConfig(string name, out LdvDeviceConfig config)
        {
            config = null;
            SimulatedDevice device;
            LdvCode code = OpenDevice(name, out device);
            if (code != LdvCode.LDV_OK)
            {
                return code;
            }

            config = new LdvDeviceConfig
            {
                SerialNumber = device.SerialNumber,
                ComPort = device.ComPort,
                TransId = device.TransId,
                Buffers = ReadBuffers(name) ?? device.Defaults.Clone(),
                BufferMemory = device.BufferMemory,
            };
            return LdvCode.LDV_OK;
        }

        /// <summary>
        /// Writes a configuration that fits; with mismatched application buffer sizes the larger
        /// one is written for both, and the warning is returned.
        /// </summary>
        internal static LdvCode WriteBufferConfig(string name, BufferConfig config)
        {
            BufferConfig written = config.Clone();
            ushort memoryRequired;
            LdvCode code = ValidateBufferConfig(name, ref written, out memoryRequired);
            if (code != LdvCode.LDV_OK && code != LdvCode.LDV_WARNING_APP_BUFFER_SIZE_MISMATCH)
            {
                return code;
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name, true))
            {
                key.SetValue(KEY_BUFFERS, ToBytes(written), RegistryValueKind.Binary);
            }
            return code;
        }

        /// <summary>
        /// The memory a configuration needs is the sum of count times size over its six queues
        /// (the application sizes made equal first); it must fit the device's on-chip memory.
        /// </summary>
        internal static LdvCode ValidateBufferConfig(string name, ref BufferConfig config, out ushort memoryRequired)
        {
            LdvCode result = LdvCode.LDV_OK;
            byte[] appSizes = config.app.bufferSizes;
            if (appSizes[BufferConfig.In] != appSizes[BufferConfig.Out])
            {
                byte larger = Math.Max(appSizes[BufferConfig.In], appSizes[BufferConfig.Out]);
                appSizes[BufferConfig.In] = appSizes[BufferConfig.Out] = larger;
                result = LdvCode.LDV_WARNING_APP_BUFFER_SIZE_MISMATCH;
            }

            int required = 0;
            foreach (BufferConfig.BufferSet set in new[] { config.app, config.net })
            {
                for (int i = 0; i < BufferConfig.QueueCount; i++)
                {
                    required += set.bufferCounts[i] * set.bufferSizes[i];
                }
            }
            memoryRequired = (ushort) Math.Min(required, ushort.MaxValue);

            foreach (BufferConfig.BufferSet set in new[] { config.app, config.net })
            {
                if (set.bufferCounts[BufferConfig.In] == 0 || set.bufferCounts[BufferConfig.Out] == 0)
                {
                    return LdvCode.LDV_INVALID_BUF_COUNT;
                }
                if (set.bufferSizes.Any(size => size < MIN_BUFFER_SIZE))
                {
                    return LdvCode.LDV_INVALID_BUF_LEN;
                }
            }

            SimulatedDevice device;
            LdvCode code = OpenDevice(name, out device);
            if (code != LdvCode.LDV_OK)
            {
                return code;
            }
            return required > device.BufferMemory ? LdvCode.LDV_BUFFER_MEMORY_EXCEEDED : result;
        }

        /// <summary>
        /// Restores the device's default buffer configuration.
        /// </summary>
        internal static LdvCode RepairBufferConfig(string name)
        {
            SimulatedDevice device;
            LdvCode code = OpenDevice(name, out device);
            if (code == LdvCode.LDV_OK)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name, true))
                {
                    key.DeleteValue(KEY_BUFFERS, false);
                }
            }
            return code;
        }

        private static LdvCode OpenDevice(string name, out SimulatedDevice device)
        {
            device = FindDevice(name);
            if (device == null)
            {
                return LdvCode.LDV_NOT_FOUND;
            }
            if (!device.Attached)
            {
                return LdvCode.LDV_NOT_ATTACHED;
            }
            return device.InUse ? LdvCode.LDV_DEVICE_BUSY : LdvCode.LDV_OK;
        }

        /// <summary>
        /// The device that the definition names, or null.
        /// </summary>
        private static SimulatedDevice FindDevice(string name)
        {
            LdvDriverId driverId;
            string id;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name))
            {
                if (key == null)
                {
                    return null;
                }
                driverId = (LdvDriverId) Convert.ToInt16(key.GetValue(KEY_CLASSID, 0));
                id = Convert.ToString(key.GetValue(driverId == LdvDriverId.LDV_DRIVERID_U60 ? KEY_COM_PORT : KEY_SERIAL_NUMBER));
            }

            return LoadDevices().FirstOrDefault(device => device.DriverId == driverId
                && string.Compare(driverId == LdvDriverId.LDV_DRIVERID_U60 ? device.ComPort : device.SerialNumber, id, true) == 0);
        }

        /// <summary>
        /// Read at each call, so that a changed file plugs or unplugs devices.
        /// </summary>
        private static SimulatedDevice[] LoadDevices()
        {
            string path = Environment.GetEnvironmentVariable(DEVICES_FILE_VARIABLE);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.xml");
            }
            if (!File.Exists(path))
            {
                return new SimulatedDevice[0];
            }

            return XDocument.Load(path).Root.Elements("device").Select(e => new SimulatedDevice
            {
                DriverId = (string) e.Attribute("driver") == "U60" ? LdvDriverId.LDV_DRIVERID_U60 : LdvDriverId.LDV_DRIVERID_USBLTA,
                SerialNumber = (string) e.Attribute("serialNumber"),
                ComPort = (string) e.Attribute("comPort"),
                Attached = (bool) e.Attribute("attached"),
                InUse = (bool?) e.Attribute("inUse") ?? false,
                TransId = (LdvTransceiverId) Enum.Parse(typeof(LdvTransceiverId), "LDV_TRANSCEIVERID_" + (string) e.Attribute("transceiver")),
                BufferMemory = (ushort) (int) e.Attribute("memory"),
                Defaults = FromBytes(new[] { "appCounts", "appSizes", "netCounts", "netSizes" }
                    .SelectMany(a => ((string) e.Attribute(a)).Split(',').Select(byte.Parse)).ToArray()),
            }).ToArray();
        }

        private static BufferConfig? ReadBuffers(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name))
            {
                var bytes = key.GetValue(KEY_BUFFERS) as byte[];
                return bytes != null && bytes.Length == 4 * BufferConfig.QueueCount ? FromBytes(bytes) : (BufferConfig?) null;
            }
        }

        /// <summary>
        /// Application counts, application sizes, network counts, network sizes.
        /// </summary>
        private static byte[] ToBytes(BufferConfig config)
        {
            return config.app.bufferCounts.Concat(config.app.bufferSizes)
                .Concat(config.net.bufferCounts).Concat(config.net.bufferSizes).ToArray();
        }

        private static BufferConfig FromBytes(byte[] bytes)
        {
            BufferConfig config = BufferConfig.Create();
            const int n = BufferConfig.QueueCount;
            Array.Copy(bytes, 0, config.app.bufferCounts, 0, n);
            Array.Copy(bytes, n, config.app.bufferSizes, 0, n);
            Array.Copy(bytes, 2 * n, config.net.bufferCounts, 0, n);
            Array.Copy(bytes, 3 * n, config.net.bufferSizes, 0, n);
            return config;
        }
    }
}
