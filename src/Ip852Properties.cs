using System;
using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The IP-852 interface object of the property grid. Every property reads and writes straight
    /// through to the interface's Ip852DataConfig, so edits reach the registry immediately.
    /// </summary>
    [DefaultProperty("IP852_IPAddress")]
    internal class Ip852Properties : PropertiesBase
    {
        private AuthenticationOption authentication;

        private static readonly string[] sortOrder = new[] {
            "IP852_Name",
            "IP852_Description",
            "IP852_IPAddress",
            "IP852_Port",
            "IP852_Authentication",
            "IP852_ChannelTiming",
        };

        public override string[] GetSortOrder()
        {
            return sortOrder;
        }

        public Ip852Properties(Ip852DevInterfaceInfo ip852DevInfo) : base(ip852DevInfo)
        {
            Ip852DataConfig = ip852DevInfo.LWIPData;

            authentication = new AuthenticationOption(this);
        }

        #region Properties

        /// <summary>
        /// The name of the network interface.
        /// </summary>
        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string IP852_Name
        {
            get { return Ip852DataConfig.Name; }
            // Setter failures are shown to the user instead of thrown, so the property grid keeps
            // the old value and stays usable.
            set
            {
                try
                {
                    Ip852DataConfig.Name = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// A user-defined descriptive text for this interface.
        /// </summary>
        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string IP852_Description
        {
            get { return Ip852DataConfig.Description; }
            set
            {
                try
                {
                    Ip852DataConfig.Description = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The IPv4 address of this PC that the interface uses on the IP-852 channel.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string IP852_IPAddress
        {
            get { return Ip852DataConfig.Address; }
            set
            {
                try
                {
                    Ip852DataConfig.Address = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The UDP port of the interface on the IP-852 channel.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort IP852_Port
        {
            get { return Ip852DataConfig.Port; }
            set
            {
                try
                {
                    Ip852DataConfig.Port = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The MD5 authentication of the IP-852 channel: a key, or a secret phrase it is made from.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public AuthenticationOption IP852_Authentication
        {
            get { return authentication; }
            set { authentication = value; }
        }

        /// <summary>
        /// The channel timing of the IP-852 channel, in milliseconds.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort IP852_ChannelTiming
        {
            get { return Ip852DataConfig.ChannelTiming; }
            set
            {
                try
                {
                    Ip852DataConfig.ChannelTiming = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        [Browsable(false)]
        public Ip852DataConfig Ip852DataConfig { get; private set; }

        #endregion Properties
    }
}
