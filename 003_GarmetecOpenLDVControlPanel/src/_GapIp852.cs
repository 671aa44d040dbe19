// PLACEHOLDER (compile only) - replaced by the IP-852 work; delete this file when the real types exist.
using System;
using System.Windows.Forms;
namespace Garmetec.OpenLDV.ControlPanel
{
    internal class Ip852DataConfig : DevInterfaceDataConfig
    {
        private Ip852DataConfig(string name) : base(name) { }
        public static Ip852DataConfig Find(string name) { return new Ip852DataConfig(name); }
        public string Address { get; set; }
        public LdvAuthenticationType AuthType { get; set; }
        public string AuthKey { get; set; }
        public string SecretPhrase { get; set; }
        public static bool IsValidIPAddress(string address) { throw new NotImplementedException(); }
    }
    internal class Ip852DevInterfaceInfo : DevInterfaceInfo
    {
        public Ip852DevInterfaceInfo(Ip852DataConfig data) : base(data, LonWorksInterfaces.AppImage.Ip852Interface) { }
        public Ip852DataConfig LWIPData { get { return DataConfig as Ip852DataConfig; } }
        public override LdvFeatureFlags Features { get { return LdvFeatureFlags.None; } }
    }
    internal class Ip852Properties : PropertiesBase { public Ip852Properties(Ip852DevInterfaceInfo info) : base(info) { } public Ip852DataConfig Ip852DataConfig { get; private set; } }
    internal class AddIp852Form : Form { public Ip852DevInterfaceInfo Ip852Info { get; private set; } }
}
