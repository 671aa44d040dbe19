/*
 * Presents one USB interface in a property grid, reading every value through UltaData, the data
 * config of the device info. The Name and Description setters write at once and raise
 * PropertyChanged only after the write succeeds; an exception is shown instead of reaching the
 * grid. The four buffer rows are read-only text built by FormatQueue, and their BufCfgEditor
 * button edits the whole BufferConfiguration. That setter writes to the device, which reads back
 * what it keeps, and then raises the change so that the rows refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The property grid object of a USB network interface. The buffer entries open the buffer
    /// configuration dialog; each change is written at once and then reported by PropertyChanged.
    /// </summary>
    [DefaultProperty("USB_Name")]
    internal class UltaProperties : PropertiesBase
    {
        /// <summary>
        /// These strings must match the property names exactly, because they give the rows their
        /// order in the grid.
        /// </summary>
        private static readonly string[] sortOrder = new[] {
            "USB_Name",
            "USB_Description",
            "USB_SerialNumber",
            "USB_Transceiver",
            "USB_ApplicationBufferInput",
            "USB_ApplicationBufferOutput",
            "USB_NetworkBufferInput",
            "USB_NetworkBufferOutput",
            "USB_BufferMemory",
            "USB_RequiredMemory",
        };

        public UltaProperties(UltaDevInterfaceInfo ultaDevInfo) : base(ultaDevInfo)
        {
            UltaDevInfo = ultaDevInfo;
        }

        public override string[] GetSortOrder()
        {
            return sortOrder;
        }

        /// <summary>
        /// Display text of one queue, as the U60 buffer options show theirs.
        /// </summary>
        internal static string FormatQueue(BufferConfig.BufferSet set, bool output)
        {
            // Input and output use the same layout, and only output adds the priority count, which
            // has no size of its own. For example, output counts 3, size 66 and priority count 1
            // give "Count: 3, Size: 66, <RM_PriorityCount text>: 1", while input count 2 gives
            // "Count: 2, Size: 66".
            string text = "Count: " + set.bufferCounts[output ? BufferConfig.Out : BufferConfig.In]
                          + ", Size: " + set.bufferSizes[output ? BufferConfig.Out : BufferConfig.In];
            return output
                ? text + ", " + LonWorksInterfaces.RM.GetString("RM_PriorityCount") + ": " + set.bufferCounts[BufferConfig.PriorityOut]
                : text;
        }

        #region Properties

        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_Name
        {
            get { return UltaData.Name; }
            set
            {
                try
                {
                    // If the rename throws, OnPropertyChanged is skipped and the grid keeps
                    // showing the old name.
                    UltaData.Name = value;
                    OnPropertyChanged("USB_Name");
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_Description
        {
            get { return UltaData.Description; }
            set
            {
                try
                {
                    UltaData.Description = value;
                    OnPropertyChanged("USB_Description");
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_SerialNumber
        {
            // Shows the serial number of the last device read, or the one stored in the definition
            // while the device has not been read.
            get { return UltaData.SerialNumber; }
        }

        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_Transceiver
        {
            // ReadData sets this value; until a read succeeds, it is the enum's default value.
            get { return UltaData.DeviceTransceiverId.ToDescription(); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [Editor(typeof(BufCfgEditor), typeof(UITypeEditor))]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_ApplicationBufferInput
        {
            // The Editor attribute gives this read-only row the BufCfgEditor button; the edit
            // reaches the device through BufferConfiguration, not through this property.
            get { return FormatQueue(UltaData.Buffers.app, false); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [Editor(typeof(BufCfgEditor), typeof(UITypeEditor))]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_ApplicationBufferOutput
        {
            get { return FormatQueue(UltaData.Buffers.app, true); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [Editor(typeof(BufCfgEditor), typeof(UITypeEditor))]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_NetworkBufferInput
        {
            get { return FormatQueue(UltaData.Buffers.net, false); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [Editor(typeof(BufCfgEditor), typeof(UITypeEditor))]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string USB_NetworkBufferOutput
        {
            get { return FormatQueue(UltaData.Buffers.net, true); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort USB_BufferMemory
        {
            get { return UltaData.BufferMemory; }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort USB_RequiredMemory
        {
            // Computed at every get by validating a clone, so the Buffers shown are not changed by
            // making the application sizes equal.
            get { return UltaData.RequiredMemory; }
        }

        /// <summary>
        /// The whole buffer configuration, as the buffer configuration dialog edits it. A
        /// configuration that the device refuses is shown with the reason and not kept.
        /// </summary>
        [Browsable(false)]
        public BufferConfig BufferConfiguration
        {
            get { return UltaData.Buffers; }
            set
            {
                // WriteBuffers reads the device back whatever the result. The size-mismatch
                // warning counts as success because the larger application size was written for
                // both queues.
                LdvCode code = UltaData.WriteBuffers(value);
                if (code != LdvCode.LDV_OK && code != LdvCode.LDV_WARNING_APP_BUFFER_SIZE_MISMATCH)
                {
                    App.ShowError("Failed to write the buffer configuration of the \"{0}\" USB interface.\n{1}",
                        UltaData.Name, code.ToDescription());
                }
                // This is raised even after a failure, so the grid shows the configuration that
                // was read back.
                OnPropertyChanged("BufferConfiguration");
            }
        }

        [Browsable(false)]
        public UltaDevInterfaceInfo UltaDevInfo { get; private set; }

        /// <summary>
        /// Nothing is cached: each access goes through UltaDevInfo to its current data config.
        /// </summary>
        [Browsable(false)]
        public UltaDataConfig UltaData { get { return UltaDevInfo.UltaData; } }

        #endregion Properties
    }
}
