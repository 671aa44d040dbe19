using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Garmetec.OpenLDV;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Security.Principal;
using System.Net;
using System.Resources;

namespace Garmetec.OpenLDV.ControlPanel
{
  /// <summary>
  /// The DevInterfaceDataConfig class is the base class for configuring a generalized
  /// Network Interface. The LDV ID indicates the derived class for this DIP.  
  /// This base class provides members common to all LDV drivers.
  /// </summary>
  internal abstract class DevInterfaceDataConfig: INotifyPropertyChanged
  {
    protected const string KEY_NAME = @"Name";
    protected const string KEY_CLASSID = @"ClassID";
    protected const string KEY_DESC = @"";
    protected const string KEY_TRANSID = @"Transceiver ID";

    public const int NSS_MAX_INTERFACE_NAME_LEN = 129;
    public const int VniIpChannelSecretKeyLen = 16;

    /// <summary>
    /// This matches forward slash, backslash or a double quote. A backslash would make the name a
    /// nested registry path.
    /// </summary>
    public static readonly Regex InvalidNameRegex = new Regex(@"[/\\""]"); // "/\= invalid NI name sub-string
    public static readonly Regex Md5Regex = new Regex(@"^[0-9A-Fa-f]{32}$");
    public static readonly Regex ValidDnsHostNameRegex =
        new Regex(@"^[A-Za-z0-9][-A-Za-z0-9]*(\.[A-Za-z0-9][-A-Za-z0-9]*)*$");
    public static readonly Regex ValidNetBiosHostNameRegex =
        new Regex(@"^[-A-Za-z0-9!@#$%^&()_'{}.~]{1,15}$");
    private const string DEVICES_REGISTRY_KEY = @"SOFTWARE\LonWorks\DeviceDrivers\";
    private static readonly char[] MD5_SEPARATORS = new char[] { ':', ' ', '-' };

    protected static readonly ResourceManager RM = LonWorksInterfaces.RM;

    public enum ValidationMsgCode
    {
      NoError = 0,
      BadNINameError = 1,
      NameClashError = 2,
      NameTooLongError = 3,
      EmptyNiName = 4,
      DuplicateNiName = 5,
      PortOutOfRangeError = 6,
      AddrInUseError = 7,
      InvalidIpAddrError = 8,
      InvalidIpv4AddrError = 9
    };

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void NotifyPropertyChanged(String propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    protected string name;
    protected readonly LdvDriverId classID; // Read-only, internal use
    protected string description;
    private LdvTransceiverId transceiverId = LdvTransceiverId.LDV_TRANSCEIVERID_UNKNOWN;

    protected DevInterfaceDataConfig(string name, LdvDriverId classID)
    {
      // Validate and normalize nss_name
      ValidateName(ref name);

      // Check for unique ID; throw an exception if the name already exists
      if (!IsUniqueName(name))
      {
        string error_msg = string.Format(@"The network interface name ""{0}"" is already in use.", name);
        throw new ArgumentException(error_msg);
      }

      // Create the DIP registry entry
      using (RegistryKey regKey = CreateDeviceKey(name))
      {
        // The class ID is stored as a DWORD under the new key.
        regKey.SetValue(KEY_CLASSID, classID, RegistryValueKind.DWord);
      }

      this.name = name;
      this.classID = classID;
    }

    protected DevInterfaceDataConfig(string name)
    {
      // The DeviceInfo getter looks up the device by this field, so the field must be set before
      // that read. It is then replaced by the name the driver reports. When the lookup fails (it
      // is logged), the name stays as given and the rest is unknown.
      this.name = name;

      LdvDeviceInfo lDeviceInfo = DeviceInfo;
      if (lDeviceInfo == null) return;

      this.name = lDeviceInfo.Name;
      this.classID = lDeviceInfo.DriverId;
      this.description = lDeviceInfo.Desc;
      this.transceiverId = lDeviceInfo.TransId;
    }

    // Device name used for locating registry entry and for LNS nsd name
    public virtual string Name
    {
      get
      {
        return name;
      }
      set
      {
        // If the value is the same, there's nothing to do.  The new name has 
        // to be different but may differ only in the case of different characters.
        string newName = value;

        ValidateName(ref newName);

        if (name == newName)
        {
          return;
        }

        // If we're not only adjusting the case of the characters in the name,
        // validate that the new name doesn't already exist.
        if ((string.Compare(name, newName, true) != 0)
            && !IsUniqueName(newName))
        {
          string error_msg = string.Format(@"The network interface name ""{0}"" is already in use.", newName);
          throw new ArgumentException(error_msg);
        }

        // Perform the rename.  This could potentially fail if any other process
        // or thread has any of our DIP keys open.  We bail if there's any 
        // error on the way into the rename.
        RenameDeviceKey(name, newName);
        name = newName;
        // KEY_NAME is "Name", which is also this property's name.
        NotifyPropertyChanged(KEY_NAME);
      }
    }

    [ReadOnly(true)]
    public LdvDriverId ClassID
    {
      get
      {
        return classID;
      }
    }

    public virtual string Description
    {
      get
      {
        return description;
      }
      set
      {
        if (description == value)
        {
          return;
        }

        // Update the registry
        using (RegistryKey regKey = OpenMyDeviceKey(true))
        {
          regKey.SetValue(KEY_DESC, value);
        }

        description = value;
        NotifyPropertyChanged("Description");
      }
    }

    public virtual LdvTransceiverId TransceiverId
    {
      get
      {
        return transceiverId;
      }
      set
      {
        if (transceiverId == value)
        {
          return;
        }

        // Update the registry
        using (RegistryKey regKey = OpenMyDeviceKey(true))
        {
          regKey.SetValue(KEY_TRANSID, value, RegistryValueKind.DWord);
        }

        transceiverId = value;
        NotifyPropertyChanged("TransceiverId");
      }
    }

    protected virtual LdvDeviceInfo DeviceInfo
    {
      get
      {
        LdvCode lReturnCode = LdvInterface.GetDeviceInfo(
            name, out LdvDeviceInfo info);

        // The failure is logged and null is returned. Callers such as GetIsAvailable treat null as
        // "unknown".
        if (lReturnCode != LdvCode.LDV_OK)
        {
          LdvLog.Trace(LdvLogType.Error,
              "There was a failure accessing the \"{0}\" " +
              "network interface information.  Error: {1} ({1:D})",
              name, lReturnCode);
          return null;
        }

        return info;
      }
      set
      {
        LdvCode retcode = LdvInterface.SetDeviceInfo(name, value);

        if (retcode != LdvCode.LDV_OK)
        {
          string errMsg = string.Format(
              "There was a failure setting the \"{0}\" network interface information.\nError: {1} ({1:D})",
              name, retcode);
          App.ShowError(errMsg);
          // The error is shown to the user and then thrown, so the caller also sees the failure.
          throw new ArgumentException(errMsg);
        }
      }
    }

    /// <summary>
    /// Checks for valid characters in the name. During export, the devices registry key
    /// is created with this name.
    /// </summary>
    /// <param name="name">the network interface name or device key</param>
    protected virtual void ValidateName(ref string name)
    {
      if (name == null)
      {
        throw new ArgumentNullException("name", "Name cannot be null.");
      }

      name = name.Trim();
      if (name.Length == 0)
      {
        throw new ArgumentException("The network interface name cannot be empty.");
      }

      // Names of 129 characters or more are rejected, so at most 128 are allowed. Because the
      // length here is at least 129, Substring(0, 128) cannot run past the end.
      if (name.Length >= NSS_MAX_INTERFACE_NAME_LEN)
      {
        string error_msg = string.Format(@"The network interface name ""{0}..."" is too long.  It must be no longer than {1} characters.",
            name.Substring(0, 128), NSS_MAX_INTERFACE_NAME_LEN - 1);
        throw new ArgumentException(error_msg);
      }

      if (InvalidNameRegex.IsMatch(name))
      {
        string error_msg = string.Format(@"The network interface name ""{0}"" contains one or more invalid characters.",
            name);
        throw new ArgumentException(error_msg);
      }
    }

    /// <summary>
    /// Ensures that the host entry name specified is a valid IP address or host
    /// name, i.e. DNS or NetBIOS.  DNS hostname will have its trailing '.' characters
    /// trimmed.
    /// </summary>
    /// <param name="hostNameOrAddress">specified hostname or Ipv4 address </param>
    protected virtual void ValidateHostEntry(ref string hostNameOrAddress)
    {
      if (hostNameOrAddress == null)
      {
        throw new ArgumentNullException("hostNameOrAddress", "Address cannot be null.");
      }

      hostNameOrAddress = hostNameOrAddress.Trim();
      if (hostNameOrAddress.Length == 0)
      {
        throw new ArgumentException("The address cannot be empty.");
      }

      // Test as an IPv4 or IPv6 address
      if (IPAddress.TryParse(hostNameOrAddress, out _))
      {
        return;
      }

      // Test as a DNS or NetBIOS name
      if (ValidDnsHostNameRegex.IsMatch(hostNameOrAddress)
        || ValidNetBiosHostNameRegex.IsMatch(hostNameOrAddress))
      {
        return;
      }

      // Toss the address as a last resort, we'll throw an exception
      // that the call to GetHostEntry doesn't exist
      Dns.GetHostEntry(hostNameOrAddress);
    }

    public RegistryKey OpenMyDeviceKey(bool writable)
    {
      return OpenDeviceKey(this.Name, writable);
    }

    public void DeleteMyDeviceKey()
    {
      DeleteDeviceKey(this.Name);
    }

    public static RegistryKey OpenDeviceKey(string name, bool writable)
    {
      RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name, writable);
      if (key == null)
      {
        throw new ArgumentException(string.Format(@"Network interface device ""{0}"" not found!", name));
      }

      return key;
    }

    public static bool DeviceKeyExists(string name)
    {
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY + name))
      {
        return (key != null);
      }
    }

    public static RegistryKey CreateDeviceKey(string name)
    {
      return CreateDeviceKey(name, null);
    }

    public static RegistryKey CreateDeviceKey(string name, RegistrySecurity registrySecurity)
    {
      if (DeviceKeyExists(name))
      {
        throw new ArgumentException(string.Format(@"The network interface ""{0}"" already exists.", name));
      }

      return Registry.LocalMachine.CreateSubKey(DEVICES_REGISTRY_KEY + name,
          RegistryKeyPermissionCheck.Default, registrySecurity);
    }

    public static void DeleteDeviceKey(string name)
    {
      Registry.LocalMachine.DeleteSubKey(DEVICES_REGISTRY_KEY + name);
    }

    public static void RenameDeviceKey(string oldName, string newName)
    {
      // Don't bother if nothing is changing
      if (oldName == newName)
      {
        return;
      }

      // The case-insensitive registry means we need a bit of juggling when
      // all we're doing is updating the case of the registry key name.  We rename
      // to a third name and then rename from there to the final destination.
      if (string.Compare(oldName, newName, true) == 0)
      {
        // Both checks are case-insensitive, so creating a key whose name differs only in case
        // would find the old key and fail. Going through a third name avoids that.
        RenameDeviceKey(oldName, "######");
        RenameDeviceKey("######", newName);
        return;
      }

      // Normal rename, we also copy the access rules to the new key.
      using (RegistryKey deviceRegKey = OpenDeviceKey(oldName, false))
      {
        // Only the access rules are copied to the new key; owner and audit sections are not.
        RegistrySecurity security = null;
        try
        {
          security = deviceRegKey.GetAccessControl(AccessControlSections.Access);
        }
        catch (PlatformNotSupportedException)
        {
          // No access rules on this platform: the new key gets default security.
        }
        using (RegistryKey newDeviceRegKey = CreateDeviceKey(newName, security))
        {
          foreach (string valueName in deviceRegKey.GetValueNames())
          {
            // Each value is copied with its original kind, so DWORDs stay DWORDs.
            newDeviceRegKey.SetValue(valueName, deviceRegKey.GetValue(valueName), deviceRegKey.GetValueKind(valueName));
          }
          // The stored name follows, since the registry may fold the case of the key's name.
          if (deviceRegKey.GetValue(KEY_NAME) != null)
            newDeviceRegKey.SetValue(KEY_NAME, newName);

          foreach (string subKeyName in deviceRegKey.GetSubKeyNames())
          {
            // Lazy approach, we just use recursion on our subkeys in case a
            // driver has them.  We don't worry about stack depth because most
            // drivers won't be creating subkeys and if they do they'll not be
            // walking far down the path with them.
            RenameDeviceKey(string.Format("{0}\\{1}", oldName, subKeyName), string.Format("{0}\\{1}", newName, subKeyName));
          }
        }

        // Each recursive call has already deleted its own old subkey, so the old key has no
        // subkeys left when it is deleted here.
        DeleteDeviceKey(oldName);
      }
    }

    [ReadOnly(true)]
    public bool IsAvailable
    {
      get
      {
        return GetIsAvailable(DeviceInfo);
      }
    }

    public static bool GetIsAvailable(LdvDeviceInfo deviceInfo)
    {
      // If the device isn't present, we'll assume that the device
      // is available -- maybe we just couldn't access the device's 
      // driver (e.g., a USB interface that's not plugged in).
      if (deviceInfo == null)
      {
        return true;
      }

      // The device's driver has to tell us whether the device can tell us
      // what its current availability is.
      if ((deviceInfo.CapsMask & LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_AVAILABLE) == 0)
      {
        return true;
      }

      return ((deviceInfo.Caps & LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_AVAILABLE) != 0);
    }

    [ReadOnly(true)]
    public bool IsAttached
    {
      get
      {
        LdvDeviceInfo info = DeviceInfo;
        // Unlike GetIsAttached, a failed lookup here gives false.
        if (info == null)
        {
          return false;
        }
        return GetIsAttached(info);
      }
    }

    public static bool GetIsAttached(LdvDeviceInfo deviceInfo)
    {
      // If the device isn't present, we'll assume that the device is attached.
      if (deviceInfo == null)
        return true;

      // The device's driver has to tell us whether the device can tell us
      // what its current attach status is.
      if ((deviceInfo.CapsMask & LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_ATTACHED) == 0)
        return true;

      return ((deviceInfo.Caps &
          LdvDeviceCaps.LDV_DEVCAP_CURRENTLY_ATTACHED) != 0);
    }
    public static string GetMsgString(ValidationMsgCode code, string newName)
    {
      switch (code)
      {
        case ValidationMsgCode.BadNINameError:
          return RM.GetString("RM_BadNameError");
        case ValidationMsgCode.NameClashError:
          return RM.GetString("RM_NameClashError");
        case ValidationMsgCode.NameTooLongError:
          // The limit shown is 128, which is the longest name ValidateName accepts.
          return string.Format(RM.GetString("RM_NameTooLongError"),
              DevInterfaceDataConfig.NSS_MAX_INTERFACE_NAME_LEN - 1);
        case ValidationMsgCode.EmptyNiName:
          return RM.GetString("RM_EmptyName");
        case ValidationMsgCode.DuplicateNiName:
          return string.Format(RM.GetString("RM_DuplicateNiName"), newName);
        case ValidationMsgCode.PortOutOfRangeError:
          return RM.GetString("RM_PortOutRange");
        case ValidationMsgCode.AddrInUseError:
          return RM.GetString("RM_AddrInUse");
        case ValidationMsgCode.InvalidIpAddrError:
          return RM.GetString("RM_InvalidIpAddr");
        case ValidationMsgCode.InvalidIpv4AddrError:
          return RM.GetString("RM_InvalidIpv4Addr");
        // NoError and any unlisted code give an empty message.
        default:
          return "";
      }
    }
    /// <summary>
    /// Remove the more commonly used separator characters used for
    /// entering the MD5 authentication key.
    /// </summary>
    public static void NormalizeAuthKey(ref string authKey)
    {
      // Colons, spaces and dashes are removed and the result is upper-cased. For example,
      // "aa:bb-cc dd" becomes "AABBCCDD".
      authKey = string.Join<string>(null, authKey.Split(MD5_SEPARATORS)).ToUpper();
      if (string.IsNullOrEmpty(authKey))
        authKey = "00000000000000000000000000000000";
    }

    public static bool IsValidMD5AuthenticationKey(string authKey)
    {
      NormalizeAuthKey(ref authKey);

      if (string.IsNullOrEmpty(authKey)) return true;
      if (!Md5Regex.IsMatch(authKey)) return false;
      return true;
    }

    public static bool IsUniqueName(string name)
    {
      using (RegistryKey dipsKey = Registry.LocalMachine.OpenSubKey(@"Software\LonWorks\DeviceDrivers"))
        return dipsKey == null || !dipsKey.GetSubKeyNames().Any(subKeyName => string.Compare(name, subKeyName, true) == 0);
    }
  }
}
