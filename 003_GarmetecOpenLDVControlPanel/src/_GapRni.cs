// PLACEHOLDER (compile only) - replaced by the RNI work; delete this file when the real types exist.
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace Garmetec.OpenLDV.ControlPanel
{
    internal enum DevInterfaceType { RniInterface, LonScannerInterface, Ip852Interface }
    internal enum AddInterfaceFormResult { RniSelected, LonScannerSelected, Ip852Selected }
    internal class AddXDriverForm : Form { public AddXDriverForm(DevInterfaceType type) { } public RniDevInterfaceInfo RniInfo { get; private set; } }
    internal class RniProperties : RniBaseProperties { public RniProperties(RniDevInterfaceInfo rniDevInfo) : base(rniDevInfo) { } }
    internal class XDriverNameConverter : ExpandableObjectConverter { }
    [TypeConverter(typeof(AuthenticationOptionConverter))]
    internal class AuthenticationOption
    {
        public AuthenticationOption(PropertiesBase owner) { }
        public string AuthenticationType { get; set; }
        public string AuthenticationString { get; set; }
        public static string CreateMD5String(string secretPhrase) { throw new NotImplementedException(); }
    }
}
