using System;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The grid object of an RNI (not LonScanner) interface: the RNI properties and its uplink
    /// connectivity.
    /// </summary>
    internal class RniProperties : RniBaseProperties
    {
        public RniProperties(RniDevInterfaceInfo rniDevInfo) : base(rniDevInfo)
        {
        }

        /// <summary>
        /// The xDriver Uplink Key that the RNI uses for messages to this interface.
        /// </summary>
        [GlobalizedCategory("RM_UplinkConnectivity", 4)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_UplinkKey
        {
            get { return RniDataConfig.UplinkKey; }
            set
            {
                try
                {
                    RniDataConfig.UplinkKey = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The LNS network that the RNI's uplink messages are meant for.
        /// </summary>
        [GlobalizedCategory("RM_UplinkConnectivity", 4)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string RNI_UplinkNetworkName
        {
            get { return RniDataConfig.UplinkNetwork; }
            set
            {
                try
                {
                    RniDataConfig.UplinkNetwork = value;
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }
    }
}
