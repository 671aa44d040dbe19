using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Garmetec.OpenLDV.ControlPanel
{
    #region RniProperties

    /// <summary>
    /// Class for an interface driver custom object.
    /// </summary>
    [TypeConverter(typeof(XDriverNameConverter))]
    internal class XDriverName : GlobalizedObject
    {
        /// <summary>
        /// Every property here reads and writes straight through to this shared config, so edits
        /// reach the registry immediately.
        /// </summary>
        private RniDataConfig RniDataConfig { get; set; }

        /// <summary>
        /// Constructor for the interface driver.
        /// </summary>
        public XDriverName(RniDataConfig rniDataConfig)
        {
            RniDataConfig = rniDataConfig;
        }

        #region Properties

        /// <summary>
        /// The name of the network interface.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(false)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_Name
        {
            get { return RniDataConfig.Name; }
            // Setter failures are shown to the user instead of thrown, so the property grid keeps
            // the old value and stays usable.
            set
            {
                try
                {
                    RniDataConfig.Name = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Declared but not read inside this class.
        /// </summary>
        private static readonly ResourceManager RM = LonWorksInterfaces.RM;

        /// <summary>
        /// The xDriver Profile associated with the interface.
        /// </summary>
        [DefaultValue("Default")]
        [TypeConverter(typeof(XDriverProfileList))]
        [NotifyParentProperty(true)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_Profile
        {
            get { return RniDataConfig.Profile; }
            set
            {
                try
                {
                    RniDataConfig.Profile = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The xDriver Downlink Key to use for messages to the RNI.
        /// </summary>
        [NotifyParentProperty(true)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_DownlinkKey
        {
            get { return RniDataConfig.DownlinkKey; }
            set
            {
                try
                {
                    RniDataConfig.DownlinkKey = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        #endregion Properties
    }

    /// <summary>
    /// A class to display the list of xDriver Profiles.  This is
    /// a dynamic list that is updated when an xDriver Profile is
    /// created or deleted.
    /// </summary>
    internal class XDriverProfileList : ExclusiveStaticStringList
    {
        /// <summary>
        /// Read from the profile subkeys each time the drop-down asks, so profiles created or
        /// deleted since show up as they are now.
        /// </summary>
        private StandardValuesCollection xDriverProfiles
        {
            get { return new StandardValuesCollection(RniDataConfig.XDriverProfiles); }
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return xDriverProfiles;
        }
    }

    /// <summary>
    /// The RNI Interface Driver object
    /// </summary>
    [DefaultProperty("RNI_IPAddress")]
    internal class RniBaseProperties : PropertiesBase
    {
        private static readonly ResourceManager RM = LonWorksInterfaces.RM;

        private XDriverName xDriverName;
        private AuthenticationOption authentication;
        private TransceiverOption transceiverOption;

        /// <summary>
        /// Names the grid properties in display order. A name missing from this list or misspelled
        /// here drops out of the intended ordering.
        /// </summary>
        private static readonly string[] sortOrder = new[] {
            "RNI_Name",
            "RNI_Profile",
            "RNI_DownlinkKey",
            "RNI_Description",
            "RNI_LonScanner",
            "RNI_Transceiver",
            "RNI_IPAddress",
            "RNI_Port",
            "RNI_Authentication",
            "RNI_UplinkKey",
            "RNI_UplinkNetworkName",
            "RNI_ResetCounts",
        };

        public override string[] GetSortOrder()
        {
            return sortOrder;
        }

        /// <summary>
        /// RniDataConfig has to be assigned before the options are built, because TransceiverOption
        /// reads RNI_Transceiver, which dereferences it.
        /// </summary>
        public RniBaseProperties(RniDevInterfaceInfo rniDevInfo) : base(rniDevInfo)
        {
            RniDevInfo = rniDevInfo;
            RniDataConfig = rniDevInfo.RniData;

            authentication = new AuthenticationOption(this);
            transceiverOption = new TransceiverOption(RNI_Transceiver);
            xDriverName = new XDriverName(RniDataConfig);
        }

        #region Properties
        /// <summary>
        /// The name of the network interface and the xDriver Profile
        /// associated with the interface.
        /// </summary>
        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public XDriverName RNI_Name
        {
            get { return xDriverName; }
            set { xDriverName = value; }
        }

        /// <summary>
        /// A user-defined descriptive text for this interface.
        /// </summary>
        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_Description
        {
            get { return RniDataConfig.Description; }
            set
            {
                try
                {
                    RniDataConfig.Description = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// True if the RNI is an LNS-connected Protocol Analyzer, and false otherwise.
        /// </summary>
        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [ReadOnly(true)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool RNI_LonScanner
        {
            // Read-only because the interface type is fixed when the config is created and is
            // never changed afterwards.
            get { return RniDataConfig.IsLonScanner; }
        }

        /// <summary>
        /// The type of the network communication transceiver being used for
        /// this interface.
        /// </summary>
        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [ReadOnly(true)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_Transceiver
        {
            get { return RniDataConfig.TransceiverId.ToDescription(); }
        }

        /// <summary>
        /// The IP address or hostname of the remote network interface (RNI) to which
        /// this interface connects.
        /// </summary>
        [GlobalizedCategory("RM_DownlinkProperties", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_IPAddress
        {
            get { return RniDataConfig.Address; }
            set
            {
                try
                {
                    RniDataConfig.Address = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The TCP port number on which the remote network interface (RNI) listens for connections.
        /// </summary>
        [GlobalizedCategory("RM_DownlinkProperties", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort RNI_Port
        {
            get { return RniDataConfig.Port; }
            set
            {
                try
                {
                    RniDataConfig.Port = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The type of authentication being used on the downlink connection.  This
        /// is used to verify that the application has the required authority to access
        /// the remote network interface.
        /// </summary>
        [GlobalizedCategory("RM_DownlinkProperties", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public AuthenticationOption RNI_Authentication
        {
            get { return authentication; }
            set { authentication = value; }
        }

        /// <summary>
        /// Indicates whether the counts should be reset as part of the test.
        /// </summary>
        [GlobalizedCategory("RM_Options", 5)]
        [DefaultValue(false)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool RNI_ResetCounts
        {
            // Stored on the device info, not in the registry, so it lasts only as long as this
            // object and is passed to the next test start.
            get { return RniDevInfo.ResetCounts; }
            set { RniDevInfo.ResetCounts = value; }
        }

        /// <summary>
        /// The xDriver device interface information.
        /// </summary>
        [Browsable(false)]
        public RniDevInterfaceInfo RniDevInfo { get; private set; }

        [Browsable(false)]
        public RniDataConfig RniDataConfig { get; private set; }

        #endregion Properties
    }
    #endregion
}
