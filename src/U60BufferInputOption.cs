using System;
using System.ComponentModel;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// An input queue of a U60 interface, shown and typed as "Count,Size". A change of Count or
    /// Size in the expanded entry is handed to the owner that created the option.
    /// </summary>
    [TypeConverter(typeof(U60BufferInputConverter))]
    internal class U60BufferInputOption
    {
        private readonly Action<U60BufferInputOption> changed;
        private byte count;
        private byte size;

        public U60BufferInputOption()
        {
        }

        internal U60BufferInputOption(byte count, byte size, Action<U60BufferInputOption> changed)
        {
            this.count = count;
            this.size = size;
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

        private void OnChanged()
        {
            if (changed != null)
            {
                changed(this);
            }
        }
    }
}
