using System;
using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The entry points of the PCC/PCLTA adapter DLL, which reads and writes the configuration of
    /// the cards that the card driver keeps. Every call gets the main window's handle.
    /// </summary>
    internal static class PccPcltaAdapter
    {
        private const string ADAPTER_DLL = "PccPcltaAdapter.dll";

        /// <summary>
        /// Fills devices with every card, enabled or not; 0 on success. The lists belong to the
        /// DLL until PccPclta_FreeDevices releases them.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_Initialize(IntPtr hWnd, ref PccPcltaDevices devices);

        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_FreeDevices(IntPtr hWnd, ref PccPcltaDevices devices);

        /// <summary>
        /// Writes the configuration of every card in devices to the driver.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_Save(IntPtr hWnd, ref PccPcltaDevices devices);

        /// <summary>
        /// Applies the transceiver parameters of card devSel and leaves what the card took in its
        /// transceiver block.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_SetTxParams(IntPtr hWnd, int devSel, ref PccPcltaDevices devices);

        /// <summary>
        /// Reads the current configuration of card devIdx into devCfg and txCfg; 0 on success.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_GetDeviceConfig(IntPtr hWnd, int devIdx, [In, Out] PDevLonCfg devCfg,
            [In, Out] PDevTxCfg txCfg);

        /// <summary>
        /// Opens card devIdx for GetDeviceType and GetVersion; a value above 0 is an error.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_OpenDevice(IntPtr hWnd, int devIdx);

        [DllImport(ADAPTER_DLL)]
        public static extern int PccPclta_CloseDevice(IntPtr hWnd);

        /// <summary>
        /// The type of the open card. The DLL allocates the string and the marshaller frees it.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern string PccPclta_GetDeviceType(IntPtr hWnd);

        /// <summary>
        /// The firmware version of the open card, allocated like PccPclta_GetDeviceType's result.
        /// </summary>
        [DllImport(ADAPTER_DLL)]
        public static extern string PccPclta_GetVersion(IntPtr hWnd);
    }
}
