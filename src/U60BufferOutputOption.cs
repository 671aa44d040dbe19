using System;
using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// An output queue of a U60 interface with its priority buffers, which take the output size;
    /// shown and typed as "Count,Size,PriorityCount". A change in the expanded entry is handed to
    /// the owner that created the option.
    /// </summary>
    [TypeConverter(typeof(U60BufferOutputConverter))]
    internal class U60BufferOutputOption
    {
        private readonly Action<U60BufferOutputOption> changed;
        private byte count;
        private byte size;
        private byte priorityCount;

        public U60BufferOutputOption()
        {
        }

        internal U60BufferOutputOption(byte count, byte size, byte priorityCount, Action<U60BufferOutputOption> changed)
        {
            this.count = count;
            this.size = size;
            this.priorityCount = priorityCount;
            this.changed = changed;
        }

        public byte Count
        {
            get { return count; }
            set
            {
                count = value;
                OnChanged();
            }
        }

        public byte Size
        {
            get { return size; }
            set
            {
                size = value;
                OnChanged();
            }
        }

        public byte PriorityCount
        {
            get { return priorityCount; }
            set
            {
                priorityCount = value;
                OnChanged();
            }
        }

        private void OnChanged()
        {
            if (changed != null)
            {
                changed(this);
            }
        }
    }
}
