/*
 * Reads the card list that the adapter DLL fills. Each index picks a pointer from pDeviceInfos or
 * pDeviceTxInfos, and the structure it points to is copied into a new managed object. The two
 * static methods convert a transceiver configuration between the DLL's byte layout and the
 * MDevTxCfg that the property grid edits, casting each byte to its enum and back.
 */
using System;
using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The list of cards exchanged with the adapter DLL: two arrays of NumberOfDevice pointers,
    /// one to each card's configuration and one to its transceiver configuration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PccPcltaDevices
    {
        public int NumberOfDevice;
        public IntPtr pDeviceInfos;
        public IntPtr pDeviceTxInfos;

        public PccPcltaDeviceInfo GetDeviceInfo(int index)
        {
            var info = new PccPcltaDeviceInfo();
            // Each slot is pointer-sized, so in a 64-bit process index 2 reads the pointer at byte
            // offset 16.
            Marshal.PtrToStructure(Marshal.ReadIntPtr(pDeviceInfos, index*IntPtr.Size), info);
            return info;
        }

        public DevTxCfg GetDeviceTxInfo(int index)
        {
            var txCfg = new DevTxCfg();
            Marshal.PtrToStructure(Marshal.ReadIntPtr(pDeviceTxInfos, index*IntPtr.Size), txCfg);
            return txCfg;
        }

        public static MDevTxCfg GetManagedTxCfgInfo(DevTxCfg unmanaged)
        {
            // Both arrays are cloned, so the result shares no array with the object it was built
            // from and editing one leaves the other as it was.
            return new MDevTxCfg
            {
                Transceiver = (PccPcltaTransceiverId) unmanaged.TransceiverId,
                TransceiverType = (PccPcltaTransceiverType) unmanaged.TransceiverType,
                BitRate = (PccPcltaTransceiverBitRate) unmanaged.BitRate,
                TransceiverParams = (byte[]) unmanaged.TransceiverParams.Clone(),
                Layer1Timing = (byte[]) unmanaged.Layer1Timing.Clone()
            };
        }

        public static DevTxCfg GetUnMgdTxCfgInfo(MDevTxCfg managed)
        {
            return new DevTxCfg
            {
                TransceiverId = (byte) managed.Transceiver,
                TransceiverType = (byte) managed.TransceiverType,
                BitRate = (byte) managed.BitRate,
                TransceiverParams = (byte[]) managed.TransceiverParams.Clone(),
                Layer1Timing = (byte[]) managed.Layer1Timing.Clone()
            };
        }
    }
}
