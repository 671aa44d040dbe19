/*
 * Wraps one PCC/PCLTA card for the property grid. Its editable properties read and write two
 * objects held by the card's definition, one for the card and one for its transceiver. Read-only
 * properties show the name, the description and the transceiver number. The two byte arrays are
 * shown and entered as hexadecimal text, and a wrong entry is reported instead of being stored.
 * GetSortOrder gives the grid the order in which to list the properties.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The PCC/PCLTA card shown in the property grid. Edits change the card's configuration held
    /// by its definition, mark the card dirty and raise PropertyChanged with the property's name
    /// less the PCCPCLTA_ prefix; the main window writes the card.
    /// </summary>
    [DefaultProperty("PCCPCLTA_NiApplication")]
    internal class PccPcltaProperties : PropertiesBase
    {
        /// <summary>
        /// Bytes may be split by any of these, and runs of them count as one because ParseBytes
        /// drops empty entries, so "0E,01" and "0E - 01" both give two bytes.
        /// </summary>
        private static readonly char[] BYTE_SEPARATORS = { ' ', ',', '-', ':' };

        /// <summary>
        /// The grid's property order, given by property name, as GetSortOrder returns it.
        /// </summary>
        private static readonly string[] sortOrder = new[] {
            "PCCPCLTA_Name",
            "PCCPCLTA_Description",
            "PCCPCLTA_NiApplication",
            "PCCPCLTA_AutomaticFlushCancel",
            "PCCPCLTA_SystemImagePath",
            "PCCPCLTA_Transceiver",
            "PCCPCLTA_TransceiverId",
            "PCCPCLTA_TransceiverType",
            "PCCPCLTA_BitRate",
            "PCCPCLTA_TransceiverParams",
            "PCCPCLTA_Layer1Timing",
        };

        public override string[] GetSortOrder()
        {
            return sortOrder;
        }

        public PccPcltaProperties(PccPcltaDevInterfaceInfo pccPcltaDevInfo) : base(pccPcltaDevInfo)
        {
            PccPcltaDevInfo = pccPcltaDevInfo;
        }

        [Browsable(false)]
        public PccPcltaDevInterfaceInfo PccPcltaDevInfo { get; private set; }

        /// <summary>
        /// Read through the definition on each access, so it follows whichever object DeviceCfg
        /// currently holds.
        /// </summary>
        private PccPcltaDeviceInfo DeviceCfg
        {
            get { return PccPcltaDevInfo.PccPcltaData.DeviceCfg; }
        }

        /// <summary>
        /// Read through the definition on each access, like DeviceCfg.
        /// </summary>
        private MDevTxCfg TxCfg
        {
            get { return PccPcltaDevInfo.PccPcltaData.MDeviceTxCfg; }
        }

        #region Properties

        /// <summary>
        /// The name that the card driver gives the card.
        /// </summary>
        [GlobalizedCategory("RM_Properties", 1)]
        [ReadOnly(true)]
        public string PCCPCLTA_Name
        {
            get { return PccPcltaDevInfo.PccPcltaData.Name; }
        }

        /// <summary>
        /// The card's type and firmware version.
        /// </summary>
        [GlobalizedCategory("RM_Properties", 1)]
        [ReadOnly(true)]
        public string PCCPCLTA_Description
        {
            get { return PccPcltaDevInfo.Description; }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid read every property again after this one changes.
        /// </summary>
        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [RefreshProperties(RefreshProperties.All)]
        public PccPcltaNiApplication PCCPCLTA_NiApplication
        {
            get { return DeviceCfg.NiApplication; }
            set
            {
                DeviceCfg.NiApplication = value;
                Changed("NiApplication");
            }
        }

        [GlobalizedCategory("RM_DeviceProperties", 2)]
        public bool PCCPCLTA_AutomaticFlushCancel
        {
            get { return DeviceCfg.AutomaticFlushCancel; }
            set
            {
                DeviceCfg.AutomaticFlushCancel = value;
                Changed("AutomaticFlushCancel");
            }
        }

        /// <summary>
        /// The image that the card loads when its NI application is the user setting.
        /// </summary>
        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [Editor(typeof(PccPcltaFileNameEditor), typeof(UITypeEditor))]
        public FilePath PCCPCLTA_SystemImagePath
        {
            // Each read wraps the stored string in a new FilePath, and the setter keeps only its
            // Path.
            get { return new FilePath(DeviceCfg.SystemImagePath); }
            set
            {
                DeviceCfg.SystemImagePath = value.Path;
                Changed("SystemImagePath");
            }
        }

        /// <summary>
        /// The refresh lets the read-only PCCPCLTA_TransceiverId below show the number of the newly
        /// chosen transceiver.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 3)]
        [RefreshProperties(RefreshProperties.All)]
        public PccPcltaTransceiverId PCCPCLTA_Transceiver
        {
            get { return TxCfg.Transceiver; }
            set
            {
                TxCfg.Transceiver = value;
                Changed("Transceiver");
            }
        }

        /// <summary>
        /// The number of the transceiver chosen above.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 3)]
        [ReadOnly(true)]
        public byte PCCPCLTA_TransceiverId
        {
            // The enum value of the chosen transceiver, cast to the byte that is stored in
            // TransceiverId.
            get { return (byte) TxCfg.Transceiver; }
        }

        [GlobalizedCategory("RM_CommunicationProperties", 3)]
        public PccPcltaTransceiverType PCCPCLTA_TransceiverType
        {
            get { return TxCfg.TransceiverType; }
            set
            {
                TxCfg.TransceiverType = value;
                Changed("TransceiverType");
            }
        }

        [GlobalizedCategory("RM_CommunicationProperties", 3)]
        public PccPcltaTransceiverBitRate PCCPCLTA_BitRate
        {
            get { return TxCfg.BitRate; }
            set
            {
                TxCfg.BitRate = value;
                Changed("BitRate");
            }
        }

        /// <summary>
        /// The transceiver parameter bytes in hexadecimal, for example "0E 01 1F 00 00 00 00".
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 3)]
        public string PCCPCLTA_TransceiverParams
        {
            get { return FormatBytes(TxCfg.TransceiverParams); }
            set
            {
                // A parse error is shown and Changed is skipped, so the stored bytes, the dirty
                // flag and any listeners stay as they were.
                try
                {
                    // ParseBytes returns a new array, so the old one is replaced rather than
                    // edited.
                    TxCfg.TransceiverParams = ParseBytes(value, DevTxCfg.TX_PARAMS_LEN);
                    Changed("TransceiverParams");
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The layer 1 timing bytes in hexadecimal.
        /// </summary>
        [GlobalizedCategory("RM_CommunicationProperties", 3)]
        public string PCCPCLTA_Layer1Timing
        {
            get { return FormatBytes(TxCfg.Layer1Timing); }
            set
            {
                try
                {
                    // Parsed and reported the same way as the transceiver parameters, but checked
                    // against the layer 1 timing length.
                    TxCfg.Layer1Timing = ParseBytes(value, DevTxCfg.LAYER1_TIMING_LEN);
                    Changed("Layer1Timing");
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        #endregion Properties

        private void Changed(string propertyName)
        {
            // The card is marked dirty before the event, so a handler already sees it as dirty.
            PccPcltaDevInfo.IsDirty = true;
            OnPropertyChanged(propertyName);
        }

        private static string FormatBytes(byte[] bytes)
        {
            // Each byte becomes two uppercase hex digits and the bytes are joined by single
            // spaces, so { 14, 1 } gives "0E 01" and an empty array gives "".
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Reads exactly length hexadecimal bytes, separated by spaces, commas, dashes or colons.
        /// </summary>
        private static byte[] ParseBytes(string text, int length)
        {
            // Null is read as empty text. Convert.ToByte with base 16 throws on a part that is not
            // hexadecimal or that exceeds FF; for example "1FF" throws an OverflowException.
            byte[] bytes = (text ?? "").Split(BYTE_SEPARATORS, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => Convert.ToByte(part, 16))
                .ToArray();
            // Empty text gives zero bytes and fails here. For a length of 7 the message's example
            // is "00 00 00 00 00 00 00".
            if (bytes.Length != length)
            {
                throw new ArgumentException(string.Format("Enter {0} hexadecimal bytes, for example \"{1}\".",
                    length, FormatBytes(new byte[length])));
            }

            return bytes;
        }
    }
}
