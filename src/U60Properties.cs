/*
 * Presents one U60 interface in a property grid. Name and description are editable; port,
 * transceiver and the two memory figures are read-only; four buffer entries cover the input and
 * output queues of the application side and the network side. Each buffer getter builds a fresh
 * option from the current buffer configuration, with a callback that assigns the option back
 * through the same property. The setters change one queue on a copy of the configuration and hand
 * that copy to WriteBuffers.
 */
using System;
using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The property grid object of a U60 network interface. Each buffer entry is edited expanded
    /// or typed; the changed configuration is written to the device at once (a configuration that
    /// the device refuses is shown with the reason and not kept), then reported by PropertyChanged.
    /// </summary>
    [DefaultProperty("U60_Name")]
    internal class U60Properties : PropertiesBase
    {
        /// <summary>
        /// Returned by GetSortOrder; each entry must spell a property name of this class exactly.
        /// </summary>
        private static readonly string[] sortOrder = new[] {
            "U60_Name",
            "U60_Description",
            "U60_COMPort",
            "U60_Transceiver",
            "U60_ApplicationBufferInput",
            "U60_ApplicationBufferOutput",
            "U60_NetworkBufferInput",
            "U60_NetworkBufferOutput",
            "U60_BufferMemory",
            "U60_RequiredMemory",
        };

        public U60Properties(U60DevInterfaceInfo u60DevInfo) : base(u60DevInfo)
        {
            // Every property reads through U60Data, which comes from this object, so the grid
            // shows the device object's current values.
            U60DevInfo = u60DevInfo;
        }

        public override string[] GetSortOrder()
        {
            return sortOrder;
        }

        #region Properties

        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string U60_Name
        {
            get { return U60Data.Name; }
            set
            {
                try
                {
                    // PropertyChanged is raised only when the assignment did not throw; a refused
                    // name is shown as an error and raises no change notice.
                    U60Data.Name = value;
                    OnPropertyChanged("U60_Name");
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        [GlobalizedCategory("RM_Properties", 1)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string U60_Description
        {
            get { return U60Data.Description; }
            set
            {
                try
                {
                    U60Data.Description = value;
                    OnPropertyChanged("U60_Description");
                }
                catch (Exception ex)
                {
                    App.ShowError(ex);
                }
            }
        }

        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string U60_COMPort
        {
            // Null until the device configuration has been read.
            get { return U60Data.ComPort; }
        }

        [GlobalizedCategory("RM_DeviceProperties", 2)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string U60_Transceiver
        {
            get { return U60Data.DeviceTransceiverId.ToDescription(); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public U60BufferInputOption U60_ApplicationBufferInput
        {
            // Each read creates a new option. Editing Count or Size in the expanded entry runs the
            // callback, which assigns the whole option to this property and so reaches SetInput. A
            // typed "Count,Size" value reaches the setter directly, without a callback.
            get { return GetInput(U60Data.Buffers.app, option => U60_ApplicationBufferInput = option); }
            set { SetInput(value, true, "U60_ApplicationBufferInput"); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public U60BufferOutputOption U60_ApplicationBufferOutput
        {
            get { return GetOutput(U60Data.Buffers.app, option => U60_ApplicationBufferOutput = option); }
            set { SetOutput(value, true, "U60_ApplicationBufferOutput"); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public U60BufferInputOption U60_NetworkBufferInput
        {
            get { return GetInput(U60Data.Buffers.net, option => U60_NetworkBufferInput = option); }
            set { SetInput(value, false, "U60_NetworkBufferInput"); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public U60BufferOutputOption U60_NetworkBufferOutput
        {
            get { return GetOutput(U60Data.Buffers.net, option => U60_NetworkBufferOutput = option); }
            set { SetOutput(value, false, "U60_NetworkBufferOutput"); }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort U60_BufferMemory
        {
            get { return U60Data.BufferMemory; }
        }

        [GlobalizedCategory("RM_BufferConfiguration", 3)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public ushort U60_RequiredMemory
        {
            get { return U60Data.RequiredMemory; }
        }

        /// <summary>
        /// Hidden from the grid and set only in the constructor.
        /// </summary>
        [Browsable(false)]
        public U60DevInterfaceInfo U60DevInfo { get; private set; }

        [Browsable(false)]
        public U60DataConfig U60Data { get { return U60DevInfo.U60Data; } }

        #endregion Properties

        private static U60BufferInputOption GetInput(BufferConfig.BufferSet set, Action<U60BufferInputOption> changed)
        {
            // Reads the In slot of the count and size arrays; the caller picks the application or
            // the network set.
            return new U60BufferInputOption(set.bufferCounts[BufferConfig.In], set.bufferSizes[BufferConfig.In], changed);
        }

        private static U60BufferOutputOption GetOutput(BufferConfig.BufferSet set, Action<U60BufferOutputOption> changed)
        {
            // The displayed size comes from the Out slot only. With an Out size of 66 and a stored
            // PriorityOut size of 50, the entry shows 66, and the next output write makes both
            // sizes 66.
            return new U60BufferOutputOption(set.bufferCounts[BufferConfig.Out], set.bufferSizes[BufferConfig.Out],
                set.bufferCounts[BufferConfig.PriorityOut], changed);
        }

        private void SetInput(U60BufferInputOption value, bool application, string propertyName)
        {
            // The clone is changed and written, so this method never alters U60Data.Buffers
            // itself, even when the device refuses the copy.
            BufferConfig buffers = U60Data.Buffers.Clone();
            BufferConfig.BufferSet set = application ? buffers.app : buffers.net;
            set.bufferCounts[BufferConfig.In] = value.Count;
            set.bufferSizes[BufferConfig.In] = value.Size;
            WriteBuffers(buffers, propertyName);
        }

        private void SetOutput(U60BufferOutputOption value, bool application, string propertyName)
        {
            BufferConfig buffers = U60Data.Buffers.Clone();
            BufferConfig.BufferSet set = application ? buffers.app : buffers.net;
            set.bufferCounts[BufferConfig.Out] = value.Count;
            set.bufferCounts[BufferConfig.PriorityOut] = value.PriorityCount;
            // The priority buffers take the output size.
            set.bufferSizes[BufferConfig.Out] = set.bufferSizes[BufferConfig.PriorityOut] = value.Size;
            WriteBuffers(buffers, propertyName);
        }

        private void WriteBuffers(BufferConfig buffers, string propertyName)
        {
            // The return code only decides whether a message is shown; nothing is rolled back
            // here.
            LdvCode code = U60Data.WriteBuffers(buffers);
            // The application buffer size mismatch warning counts as success and shows no message.
            if (code != LdvCode.LDV_OK && code != LdvCode.LDV_WARNING_APP_BUFFER_SIZE_MISMATCH)
            {
                App.ShowError("Failed to write the buffer configuration of the \"{0}\" U60 interface.\n{1}",
                    U60Data.Name, code.ToDescription());
            }
            // Raised after a failed write as well as after a successful one.
            OnPropertyChanged(propertyName);
        }
    }
}
