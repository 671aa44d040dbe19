// PLACEHOLDER (compile only) - replaced by the U60 work; delete this file when the real types exist.
using System;
namespace Garmetec.OpenLDV.ControlPanel
{
    internal class U60DataConfig : DevInterfaceDataConfig
    {
        private U60DataConfig(string name) : base(name) { }
        public static U60DataConfig Find(string name) { return new U60DataConfig(name); }
        public bool ReadData() { throw new NotImplementedException(); }
    }
    internal class U60DevInterfaceInfo : DevInterfaceInfo
    {
        public U60DevInterfaceInfo(IntPtr hWnd, U60DataConfig data) : base(data, LonWorksInterfaces.AppImage.UsbInterface) { }
        public U60DataConfig U60Data { get { return DataConfig as U60DataConfig; } }
        public override LdvFeatureFlags Features { get { return LdvFeatureFlags.None; } }
    }
    internal class U60Properties : PropertiesBase
    {
        public U60Properties(U60DevInterfaceInfo info) : base(info) { }
        public U60DevInterfaceInfo U60DevInfo { get; private set; }
    }
    internal class U60BufferInputOption { public byte Count { get; set; } public byte Size { get; set; } }
}
