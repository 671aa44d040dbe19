// PLACEHOLDER (compile only) - replaced by the USB work; delete this file when the real types exist.
using System;
using System.Drawing.Design;
namespace Garmetec.OpenLDV.ControlPanel
{
    internal class UltaDataConfig : DevInterfaceDataConfig
    {
        private UltaDataConfig(string name) : base(name) { }
        public static UltaDataConfig Find(string name) { return new UltaDataConfig(name); }
        public bool ReadData() { throw new NotImplementedException(); }
        public string SerialNumber { get; set; }
    }
    internal class UltaDevInterfaceInfo : DevInterfaceInfo
    {
        public UltaDevInterfaceInfo(IntPtr hWnd, UltaDataConfig data) : base(data, LonWorksInterfaces.AppImage.UsbInterface) { }
        public UltaDataConfig UltaData { get { return DataConfig as UltaDataConfig; } }
        public override LdvFeatureFlags Features { get { return LdvFeatureFlags.None; } }
        public static LdvCode ValidateUltaBufferConfig(ref BufferConfig bufferConfig, out ushort memoryRequired) { throw new NotImplementedException(); }
        public static LdvCode RepairUltaBufferConfig() { throw new NotImplementedException(); }
    }
    internal class UltaProperties : PropertiesBase
    {
        public UltaProperties(UltaDevInterfaceInfo info) : base(info) { }
        public UltaDevInterfaceInfo UltaDevInfo { get; private set; }
    }
    internal struct BufferConfig
    {
        internal struct BufferSet { public byte[] bufferCounts; public byte[] bufferSizes; }
        public BufferSet app;
        public BufferSet net;
        public static BufferConfig Create() { throw new NotImplementedException(); }
    }
    internal class BufCfgEditor : UITypeEditor
    {
        public static BufCfgEditor CurrentEditor { get; private set; }
        public event EventHandler EditorClosed;
    }
}
