// PLACEHOLDER (compile only) - replaced by the PCC/PCLTA work; delete this file when the real types exist.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace Garmetec.OpenLDV.ControlPanel
{
    internal static class PccPcltaAdapter
    {
        public static int PccPclta_Initialize(IntPtr hWnd, ref PccPcltaDevices devices) { throw new DllNotFoundException(); }
        public static int PccPclta_FreeDevices(IntPtr hWnd, ref PccPcltaDevices devices) { return 0; }
        public static int PccPclta_Save(IntPtr hWnd, ref PccPcltaDevices devices) { return 0; }
        public static int PccPclta_SetTxParams(IntPtr hWnd, int devSel, ref PccPcltaDevices devices) { return 0; }
        public static int PccPclta_GetDeviceConfig(IntPtr hWnd, int devIdx, PDevLonCfg devCfg, PDevTxCfg txCfg) { return 1; }
        public static int PccPclta_OpenDevice(IntPtr hWnd, int devIdx) { return 1; }
        public static int PccPclta_CloseDevice(IntPtr hWnd) { return 0; }
        public static string PccPclta_GetDeviceType(IntPtr hWnd) { return ""; }
        public static string PccPclta_GetVersion(IntPtr hWnd) { return ""; }
    }
    [StructLayout(LayoutKind.Sequential)]
    internal struct PccPcltaDevices
    {
        public int NumberOfDevice; public IntPtr pDeviceInfos; public IntPtr pDeviceTxInfos;
        public PccPcltaDeviceInfo GetDeviceInfo(int index) { throw new NotImplementedException(); }
        public DevTxCfg GetDeviceTxInfo(int index) { throw new NotImplementedException(); }
        public static MDevTxCfg GetManagedTxCfgInfo(DevTxCfg unmanaged) { throw new NotImplementedException(); }
        public static DevTxCfg GetUnMgdTxCfgInfo(MDevTxCfg managed) { throw new NotImplementedException(); }
    }
    [StructLayout(LayoutKind.Sequential)] internal class PccPcltaDeviceInfo { public PccPcltaDeviceInfo() { } public PccPcltaDeviceInfo(PDevLonCfg unmanaged) { } public bool Enabled; }
    [StructLayout(LayoutKind.Sequential)] internal class PDevLonCfg { public int x; }
    [StructLayout(LayoutKind.Sequential)] internal class PDevTxCfg { public int x; }
    [StructLayout(LayoutKind.Sequential)] internal class DevTxCfg { public DevTxCfg() { } public DevTxCfg(PDevTxCfg unmanaged) { } public int x; }
    internal class MDevTxCfg { public void Assign(MDevTxCfg other) { } }
    internal class PccPcltaDataConfig : DevInterfaceDataConfig
    {
        private PccPcltaDataConfig(string name) : base(name) { }
        public static PccPcltaDataConfig Find(string name) { return new PccPcltaDataConfig(name); }
        public PccPcltaDeviceInfo DeviceCfg { set { } }
        public MDevTxCfg MDeviceTxCfg { set { } }
        public bool ReadData() { throw new NotImplementedException(); }
    }
    internal class PccPcltaDevInterfaceInfo : DevInterfaceInfo
    {
        public PccPcltaDevInterfaceInfo(IntPtr hWnd, int deviceIdx, string name, PccPcltaDeviceInfo deviceCfg, MDevTxCfg txCfg) : base(null, LonWorksInterfaces.AppImage.PccPcltaInterface) { }
        public int DeviceIdx { get; private set; }
        public bool IsVniMip { get; private set; }
        public PccPcltaDataConfig PccPcltaData { get { return DataConfig as PccPcltaDataConfig; } }
        public override LdvFeatureFlags Features { get { return LdvFeatureFlags.None; } }
    }
    internal class PccPcltaProperties : PropertiesBase
    {
        public PccPcltaProperties(PccPcltaDevInterfaceInfo info) : base(info) { }
        public PccPcltaDevInterfaceInfo PccPcltaDevInfo { get; private set; }
    }
    internal class FilePath { public FilePath(string path) { Path = path; } public string Path { get; private set; } }
    internal class EnumDescriptionConverter : EnumConverter { public EnumDescriptionConverter(Type type) : base(type) { } }
}
