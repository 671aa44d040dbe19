using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The network interface application image that a PCC/PCLTA card loads. The values are those
    /// the adapter DLL stores.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    internal enum PccPcltaNiApplication
    {
        [Description("Layer 5 MIP")]
        Layer5Mip = 0,

        /// <summary>
        /// The VNI MIP image is the one that LNS uses.
        /// </summary>
        [Description("VNI MIP (LNS)")]
        VniMip = 1,

        /// <summary>
        /// The image named by the card's system image path.
        /// </summary>
        [Description("User setting")]
        UserSetting = 2,
    }
}
