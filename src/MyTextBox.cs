using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The text box of the diagnostic pane.
    /// </summary>
    internal class MyTextBox : TextBox
    {
    }
}
