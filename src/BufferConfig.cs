namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The buffer configuration of a USB or U60 network interface: the application side and the
    /// network side, each with three queues (index 0 input, 1 output, 2 priority output), each
    /// queue with its buffer count and buffer size in bytes.
    /// </summary>
    internal struct BufferConfig
    {
        public const int QueueCount = 3;
        public const int In = 0;
        public const int Out = 1;
        public const int PriorityOut = 2;

        internal struct BufferSet
        {
            public byte[] bufferCounts;
            public byte[] bufferSizes;
        }

        public BufferSet app;
        public BufferSet net;

        /// <summary>
        /// A configuration with all counts and sizes zero.
        /// </summary>
        public static BufferConfig Create()
        {
            return new BufferConfig { app = CreateSet(), net = CreateSet() };
        }

        /// <summary>
        /// A copy that shares no array with this one.
        /// </summary>
        public BufferConfig Clone()
        {
            BufferConfig copy = Create();
            app.bufferCounts.CopyTo(copy.app.bufferCounts, 0);
            app.bufferSizes.CopyTo(copy.app.bufferSizes, 0);
            net.bufferCounts.CopyTo(copy.net.bufferCounts, 0);
            net.bufferSizes.CopyTo(copy.net.bufferSizes, 0);
            return copy;
        }

        private static BufferSet CreateSet()
        {
            return new BufferSet { bufferCounts = new byte[QueueCount], bufferSizes = new byte[QueueCount] };
        }
    }
}
