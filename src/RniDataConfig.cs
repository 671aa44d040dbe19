/*
 * Holds the registry-backed settings of one xDriver remote network interface, whose name has the
 * form X.<profile>.<downlink key>. Create builds a new entry with defaults for an L5 or LonScanner
 * (PA) interface, and Find loads an existing one; both read and write through the per-device key
 * from OpenMyDeviceKey. The Address, Port, UplinkKey and UplinkNetwork setters return early when
 * nothing changes, otherwise write the registry first and only then update the field and raise a
 * change notification, so a failed write leaves the field as it was. A nonempty uplink key is
 * mirrored into a shared map that Name, Profile, DownlinkKey and UplinkKey keep in step.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    internal sealed class RniDataConfig : AuthenticatedDataConfig
    {
        /// <summary>
        /// Registry paths used with HKEY_LOCAL_MACHINE; LDVX_PROFILES_KEY holds one subkey per
        /// xDriver Profile, which XDriverProfiles lists.
        /// </summary>
        public const string LDVX_LONWORKS_KEY     = "Software\\LonWorks";
        public const string LDVX_XDRIVER_KEY      = "Software\\LonWorks\\xDriver";
        public const string LDVX_PROFILES_KEY     = LDVX_XDRIVER_KEY + "\\Profiles";

        /// <summary>
        /// Value names stored under the interface's own device key.
        /// </summary>
        private const string KEY_ADDRESS          = "RemoteTcpAddress";
        private const string KEY_PORT             = "RemoteTcpPort";
        private const string KEY_UPLINK_KEY       = "UplinkKey";
        private const string KEY_UPLINK_NETWORK   = "LnsNetworkName";
        private const string KEY_AUTH_ENABLE      = "AuthenticationFlag";
        private const string KEY_AUTH_KEY         = "NextAuthenticationKey";
        private const string KEY_AUTH_KEY_OLD     = "CurrentAuthenticationKey"; // For Win32 xDriver backward compatibility.
        public  const string DEFAULT_DESC_L5      = "xDriver Remote Network Interface";
        public  const string DEFAULT_DESC_PA      = "LonScanner Protocol Analyzer";
        /// <summary>
        /// Defaults used when an interface is created, and by Find when no port is stored.
        /// </summary>
        public  const ushort DEFAULT_PORT_L5      = 1628;
        public  const ushort DEFAULT_PORT_PA      = 1629;

        /// <summary>
        /// Stored as CapsMask on each new interface; Find tests the PA bit only where the stored
        /// mask covers it.
        /// </summary>
        public const LdvDeviceCaps DEFAULT_RNI_MASK =
            LdvDeviceCaps.LDV_DEVCAP_ALL_STATIC |
            LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_L5 |
            LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_L2;

        public const LdvDeviceCaps DEFAULT_RNI_CAPS_L5 =
            LdvDeviceCaps.LDV_DEVCAP_L5 |
            LdvDeviceCaps.LDV_DEVCAP_XDRIVER |
            LdvDeviceCaps.LDV_DEVCAP_SICB |
            LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_L5;

        /// <summary>
        /// The PA set carries LDV_DEVCAP_PA, which is the bit Find reads to tell a LonScanner
        /// interface from an L5 one.
        /// </summary>
        public const LdvDeviceCaps DEFAULT_RNI_CAPS_PA =
            LdvDeviceCaps.LDV_DEVCAP_PA |
            LdvDeviceCaps.LDV_DEVCAP_XDRIVER |
            LdvDeviceCaps.LDV_DEVCAP_LDVEX;

        /// <summary>
        /// address stays null on an interface made by Create until Address is set, and the getter
        /// throws until then; Find stores an empty string when no value exists.
        /// </summary>
        private string address;
        private ushort port;
        private string uplinkKey = string.Empty;
        private string uplinkNetwork = string.Empty;

        /// <summary>
        /// Shared map from X.&lt;profile&gt;.&lt;uplink key&gt; to a downlink key for every RNI,
        /// written through Registry.LocalMachine directly rather than through the device key.
        /// </summary>
        private const string UPLINK_REGISTRY_KEY = @"SOFTWARE\LonWorks\xDriver\RNIs";

        /// <summary>
        /// Indexes into the three-part name.
        /// </summary>
        private const int PART_X = 0;
        /// <summary>
        /// Names are split with a limit of three, so the downlink key may itself contain dots:
        /// X.Default.a.b gives profile Default and downlink key a.b.
        /// </summary>
        private const int PART_PROFILE = 1;
        private const int PART_DOWNLINK_KEY = 2;

        public static RniDataConfig Create(string name, RniInterfaceType interfaceType)
        {
            return new RniDataConfig(name, interfaceType);
        }

        /// <summary>
        /// InterfaceType is set first because IsLonScanner chooses every default below.
        /// </summary>
        private RniDataConfig(string name, RniInterfaceType interfaceType)
            : base(name, LdvDriverId.LDV_DRIVERID_ILON)
        {
            InterfaceType = interfaceType;

            using (RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
            {
                key.SetValue(KEY_AUTH_ENABLE, 1, RegistryValueKind.DWord);
                key.SetValue(KEY_AUTH_KEY_OLD, "00000000000000000000000000000000");
            }

            LdvDeviceCaps caps;
            if (IsLonScanner)
            {
                Description = DEFAULT_DESC_PA;
                // port starts at 0, so this assignment always passes the equality check and writes
                // the port to the registry.
                Port = DEFAULT_PORT_PA;
                caps = DEFAULT_RNI_CAPS_PA;
            }
            else
            {
                Description = DEFAULT_DESC_L5;
                Port = DEFAULT_PORT_L5;
                caps = DEFAULT_RNI_CAPS_L5;
            }
            DeviceInfo = new LdvDeviceInfo { DriverId = ClassID, Caps = caps, CapsMask = DEFAULT_RNI_MASK };
        }

        /// <summary>
        /// The base class uses this value name for the authentication key.
        /// </summary>
        protected override string AuthKeyValueName { get { return KEY_AUTH_KEY; } }

        public static RniDataConfig Find(string name)
        {
            return new RniDataConfig(name);
        }

        private RniDataConfig(string name)
            : base(name, string.Empty)
        {
            LdvDeviceInfo deviceInfo = DeviceInfo;
            // The PA bit is inside DEFAULT_RNI_MASK through the static caps, so an interface
            // created as a LonScanner reads back as PA. Anything else, or a failed lookup, is
            // treated as L5.
            InterfaceType = deviceInfo != null && (deviceInfo.Caps & deviceInfo.CapsMask & LdvDeviceCaps.LDV_DEVCAP_PA) != 0
                ? RniInterfaceType.RNI_INTERFACE_PA
                : RniInterfaceType.RNI_INTERFACE_L5;

            // This block needs InterfaceType already set, because the fallback port depends on
            // IsLonScanner. Example: a PA interface with no stored port reads 1629.
            using (RegistryKey key = OpenMyDeviceKey(false))
            {
                address        = Convert.ToString(key.GetValue(KEY_ADDRESS));
                // Convert.ToUInt16 throws OverflowException for a stored number above 65535 or
                // below 0.
                port           = Convert.ToUInt16(key.GetValue(KEY_PORT,
                    IsLonScanner ? DEFAULT_PORT_PA : DEFAULT_PORT_L5));
                uplinkKey      = Convert.ToString(key.GetValue(KEY_UPLINK_KEY, string.Empty));
                uplinkNetwork  = Convert.ToString(key.GetValue(KEY_UPLINK_NETWORK, string.Empty));

                // Validate the build-in xDriver MD5 authentication key.  This is used by the Win32
                // xDriver for backward compatibility with older NodeBuilder Resource Files (NXF).
                // Note that any value other than the default is no longer used as of xDriver v1.20.
                object o = key.GetValue(KEY_AUTH_KEY_OLD);
                if (o != null)
                {
                    string currentAuthKey = Convert.ToString(o);
                    if (!IsValidMD5AuthenticationKey(currentAuthKey))
                    {
                        LdvLog.Trace(LdvLogType.Error, "Detected bad '{0}' value ({1}) for \"{2}\".  Resetting to default MD5 key.",
                            KEY_AUTH_KEY_OLD, currentAuthKey, name);
                        using (RegistryKey kKey = OpenMyDeviceKey(true)) // Open in read/write mode
                        {
                            // Reset to default MD5 key
                            kKey.SetValue(KEY_AUTH_KEY_OLD, "00000000000000000000000000000000");
                        }
                    }
                }
            }

            // description is the base field; an interface saved without one gets the same default
            // text that Create would give.
            if (string.IsNullOrEmpty(description))
                Description = IsLonScanner ? DEFAULT_DESC_PA : DEFAULT_DESC_L5;
        }

        private static readonly string[] SEPARATORS = { "." };

        /// <summary>
        /// Profile is the middle part of the name. Example: X.Default.Rni1 gives Default.
        /// </summary>
        public string Profile
        {
            get { return Name.Split(SEPARATORS, 3, StringSplitOptions.None)[PART_PROFILE]; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("xDriver Profile name must be non-empty.");

                // A dot would push part of the profile into the downlink key on the next split, so
                // it is rejected.
                if (value.Contains(SEPARATORS[0]))
                    throw new ArgumentException(string.Format(
                        "xDriver Profile name must not contain \"{0}\" separator characters.", SEPARATORS[0]));

                string[] parts = Name.Split(SEPARATORS, 3, StringSplitOptions.None);
                parts[PART_PROFILE] = value;
                // Assigning through Name moves the uplink map entry as well. Example:
                // X.Default.Rni1 with value Site becomes X.Site.Rni1.
                Name = string.Join(SEPARATORS[0], parts);
            }
        }

        /// <summary>
        /// The third name part; dots are allowed here, because the split limit of three keeps
        /// everything after the second dot together.
        /// </summary>
        public string DownlinkKey
        {
            get { return Name.Split(SEPARATORS, 3, StringSplitOptions.None)[PART_DOWNLINK_KEY]; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("xDriver Downlink Key must be non-empty.");

                string[] parts = Name.Split(SEPARATORS, 3, StringSplitOptions.None);
                parts[PART_DOWNLINK_KEY] = value;
                // Goes through Name, so the uplink entry is rewritten to point at the new downlink
                // key.
                Name = string.Join(SEPARATORS[0], parts);
            }
        }

        /// <summary>
        /// A rename moves the uplink map entry, X.&lt;profile&gt;.&lt;uplink key&gt;, to the new profile
        /// and points it at the new downlink key.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // With no uplink key there is no map entry to move.
                if (string.IsNullOrEmpty(uplinkKey))
                {
                    base.Name = value;
                    return;
                }
                // The old entry must be built before base.Name changes, because UplinkEntry reads
                // Profile from the current name. Example: X.Default.Rni1 with uplink U1, renamed
                // to X.Site.Rni2, deletes X.Default.U1 and sets X.Site.U1 to Rni2.
                string oldEntry = UplinkEntry(uplinkKey);
                base.Name = value;
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UPLINK_REGISTRY_KEY))
                {
                    // With throwOnMissingValue false, a missing old entry is not an error.
                    key.DeleteValue(oldEntry, false);
                    key.SetValue(UplinkEntry(uplinkKey), DownlinkKey);
                }
            }
        }

        /// <summary>
        /// The name of the uplink map entry, X.&lt;profile&gt;.&lt;uplink key&gt;, that points at this
        /// downlink key.
        /// </summary>
        private string UplinkEntry(string uplink)
        {
            return string.Format("X.{0}.{1}", Profile, uplink);
        }

        [ReadOnly(true)]
        public RniInterfaceType InterfaceType { get; private set; }

        public string Address
        {
            get
            {
                // Throws on an interface from Create whose address has not been set yet.
                if (address == null) throw new InvalidOperationException("Address has not been set yet!");
                return address;
            }
            set
            {
                // ValidateHostEntry may rewrite value, so the equality test compares the rewritten
                // form, and an unchanged address causes no registry write.
                ValidateHostEntry(ref value);
                if (address == value) return;

                using(RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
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
                // A ushort cannot exceed ushort.MaxValue, so only 0 is rejected; the check runs
                // before the equality test, so 0 fails even when the current port is 0.
                if (value <= 0 || value > ushort.MaxValue)
                    throw new ArgumentOutOfRangeException(RM.GetString("RM_ErrPortOutOfRange"));
                if (port == value) return;

                using(RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
                {
                    // Stored as a DWord, which Find reads back through Convert.ToUInt16.
                    key.SetValue(KEY_PORT, value, RegistryValueKind.DWord);
                }
                port = value;
                NotifyPropertyChanged("Port");
            }
        }

        public string UplinkKey
        {
            get { return uplinkKey; }
            set
            {
                if (value == null) throw new ArgumentNullException(KEY_UPLINK_KEY, "Value cannot be null.");
                // The value is trimmed before validation and comparison, so " U1 " and "U1" count
                // as the same key.
                value = value.Trim();
                if (InvalidNameRegex.IsMatch(value))
                    throw new ArgumentException(string.Format("The uplink key \"{0}\" contains one or more invalid characters.", value));
                if (uplinkKey == value) return;

                // The map entry is swapped before the device key is written, and an empty value
                // only removes the old entry. Example: changing uplink U1 to U2 on X.Default.Rni1
                // deletes X.Default.U1 and writes X.Default.U2 = Rni1.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UPLINK_REGISTRY_KEY))
                {
                    if (!string.IsNullOrEmpty(uplinkKey))
                        key.DeleteValue(UplinkEntry(uplinkKey), false);
                    if (!string.IsNullOrEmpty(value))
                        key.SetValue(UplinkEntry(value), DownlinkKey);
                }
                using(RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
                {
                    key.SetValue(KEY_UPLINK_KEY, value);
                }
                uplinkKey = value;
                // KEY_UPLINK_KEY is the string UplinkKey, which matches the property's name.
                NotifyPropertyChanged(KEY_UPLINK_KEY);
            }
        }

        public string UplinkNetwork
        {
            get { return uplinkNetwork; }
            set
            {
                if (value == null) throw new ArgumentNullException("UplinkNetwork", "Value cannot be null.");
                // Unlike UplinkKey, this value is neither trimmed nor checked for invalid
                // characters.
                if (uplinkNetwork == value) return;

                using(RegistryKey key = OpenMyDeviceKey(true)) // Open in read/write mode
                {
                    key.SetValue(KEY_UPLINK_NETWORK, value);
                }
                uplinkNetwork = value;
                NotifyPropertyChanged("UplinkNetwork");
            }
        }

        protected override void ValidateName(ref string name)
        {
            base.ValidateName(ref name);
            // These checks run after the base validation. Example: x.Default.Rni1 passes because
            // the X test ignores case, X.Default. fails for its empty downlink key, and X.Default
            // has only two parts.
            string[] parts = name.Split(SEPARATORS, 3, StringSplitOptions.None);
            if (parts.Length < 3)
                throw new ArgumentException("xDriver name must contain at least three components separated by '.' characters.");
            if (string.Compare(parts[PART_X], "X", true) != 0)
                throw new ArgumentException("First component of xDriver name must be 'X'.");
            if (string.IsNullOrEmpty(parts[PART_PROFILE]) || string.IsNullOrEmpty(parts[PART_DOWNLINK_KEY]))
                throw new ArgumentException("All components of xDriver name must be non-empty.");
            // The profile must already exist as a subkey of LDVX_PROFILES_KEY; the match ignores
            // case.
            if (!IsValidXDriverProfile(parts[PART_PROFILE]))
                throw new ArgumentException(string.Format("The xDriver Profile \"{0}\" does not exist.", parts[PART_PROFILE]));
        }

        [ReadOnly(true)]
        public bool IsLonScanner { get { return InterfaceType == RniInterfaceType.RNI_INTERFACE_PA; } }

        [ReadOnly(true)]
        public static string[] XDriverProfiles
        {
            get
            {
                // Read from the registry on each call; a missing profiles key gives an empty array
                // rather than null.
                using(RegistryKey key = Registry.LocalMachine.OpenSubKey(LDVX_PROFILES_KEY)) {
                    if (key == null) return new string[0];
                    return key.GetSubKeyNames();
                }
            }
        }

        public static bool IsValidXDriverProfile(string profile)
        {
            return XDriverProfiles.Contains(profile, StringComparer.OrdinalIgnoreCase);
        }
    }
}
