// PLACEHOLDER (compile only) - replaced by the Settings/Help work; delete this file when the real types exist.
using System.Windows.Forms;
namespace Garmetec.OpenLDV.ControlPanel
{
    internal class SntpClientConfigForm : Form { public static bool Supported { get { return false; } } }
    internal class CfgSrvConfigForm : Form { }
}
