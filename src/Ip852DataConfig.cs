using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Registry-backed settings for one IP-852 interface of this PC. Each setter writes to the
    /// device key before it updates the cached field.
    /// </summary>
    internal sealed class Ip852DataConfig : AuthenticatedDataConfig
    {
        private const string KEY_ADDRESS          = "IpAddress";
        private const string KEY_PORT             = "IpPort";
        private const string KEY_AUTH_KEY         = "AuthenticationKey";
        private const string KEY_CHANNEL_TIMING   = "ChannelTiming";
        public  const string DEFAULT_DESC         = "IP-852 Interface";
        /// <summary>
        /// 1628 is the registered LonTalk port that IP-852 channel members exchange their packets
        /// on; 1629 is left to the configuration server.
        /// </summary>
        public  const ushort DEFAULT_PORT         = 1628;
        public  const string DEFAULT_AUTH_KEY     = "00000000000000000000000000000000";

        private string address;
        private ushort port;
        private ushort channelTiming;

        public static Ip852DataConfig Create(string name, string address, ushort port)
        {
            return new Ip852DataConfig(name, address, port);
        }

        private Ip852DataConfig(string name, string address, ushort port)
            : base(name, LdvDriverId.LDV_DRIVERID_LWIP)
        {
            DeviceInfo = new LdvDeviceInfo
            {
                DriverId = ClassID,
                Caps = LdvDeviceCaps.LDV_DEVCAP_L5,
                CapsMask = LdvDeviceCaps.LDV_DEVCAP_ALL_STATIC
            };

            // A new interface starts in MD5 mode with the default key.
            SetAuthKey(DEFAULT_AUTH_KEY);
            Description = DEFAULT_DESC;
            // The port first, so that the address is checked against it.
            Port = port;
            Address = address;
        }

        protected override string AuthKeyValueName { get { return KEY_AUTH_KEY; } }

        public static Ip852DataConfig Find(string name)
        {
            return new Ip852DataConfig(name);
        }

        private Ip852DataConfig(string name)
            : base(name, DEFAULT_AUTH_KEY)
        {
            // The stored address is taken as it is: an invalid one is shown with a warning when
            // the interface is selected.
            using (RegistryKey key = OpenMyDeviceKey(false))
            {
                address       = Convert.ToString(key.GetValue(KEY_ADDRESS, string.Empty));
                port          = Convert.ToUInt16(key.GetValue(KEY_PORT, DEFAULT_PORT));
                channelTiming = Convert.ToUInt16(key.GetValue(KEY_CHANNEL_TIMING, 0));
            }

            if (string.IsNullOrEmpty(description))
                Description = DEFAULT_DESC;
        }

        /// <summary>
        /// True only for an IPv4 address in dotted-decimal form, such as "192.168.1.2".
        /// </summary>
        public static bool IsValidIPAddress(string address)
        {
            IPAddress ip;
            return address != null
                && address.Trim().Split('.').Length == 4
                && IPAddress.TryParse(address.Trim(), out ip)
                && ip.AddressFamily == AddressFamily.InterNetwork;
        }

        /// <summary>
        /// Checks an address and port for a new or changed interface: the address must be IPv4
        /// and no other IP-852 interface may use the same address and port.
        /// </summary>
        public static ValidationMsgCode ValidateAddress(string address, int port, Ip852DataConfig self)
        {
            IPAddress ip;
            // A valid IPv6 address is told apart from one that is no address at all.
            if (!IsValidIPAddress(address))
                return IPAddress.TryParse(address ?? string.Empty, out ip) && ip.AddressFamily == AddressFamily.InterNetworkV6
                    ? ValidationMsgCode.InvalidIpv4AddrError
                    : ValidationMsgCode.InvalidIpAddrError;
            if (port <= 0 || port > ushort.MaxValue)
                return ValidationMsgCode.PortOutOfRangeError;
            if (LonWorksInterfaces.Ip852Devices.Any(other => other != self && other.Port == port
                    && IsValidIPAddress(other.Address) && IPAddress.Parse(other.Address).Equals(IPAddress.Parse(address))))
                return ValidationMsgCode.AddrInUseError;
            return ValidationMsgCode.NoError;
        }

        public string Address
        {
            get { return address; }
            set
            {
                if (value == null) throw new ArgumentNullException("Address", "Value cannot be null.");
                value = value.Trim();
                if (address == value) return;
                ValidationMsgCode code = ValidateAddress(value, port == 0 ? DEFAULT_PORT : port, this);
                if (code != ValidationMsgCode.NoError)
                    throw new ArgumentException(GetMsgString(code, Name));

                using (RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
                {
                    key.SetValue(KEY_ADDRESS, value);
                }
                address = value;
                NotifyPropertyChanged("Address");
            }
        }

        public ushort Port
        {
            get { return port; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(RM.GetString("RM_ErrPortOutOfRange"));
                if (port == value) return;
                if (IsValidIPAddress(address) && ValidateAddress(address, value, this) == ValidationMsgCode.AddrInUseError)
                    throw new ArgumentException(GetMsgString(ValidationMsgCode.AddrInUseError, Name));

                using (RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
                {
                    key.SetValue(KEY_PORT, value, RegistryValueKind.DWord);
                }
                port = value;
                NotifyPropertyChanged("Port");
            }
        }

        /// <summary>
        /// The channel timing of the IP-852 channel, in milliseconds.
        /// </summary>
        public ushort ChannelTiming
        {
            get { return channelTiming; }
            set
            {
                if (channelTiming == value) return;

                using (RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
                {
                    key.SetValue(KEY_CHANNEL_TIMING, value, RegistryValueKind.DWord);
                }
                channelTiming = value;
                NotifyPropertyChanged("ChannelTiming");
            }
        }
    }
}
