namespace Xceed.Silverlight.Data
{
    /// <summary>
    /// Provides a non-adaptative configuration for the buffer.
    /// </summary>
    /// 
    /// <remarks>
    /// By using this configuration the buffer will always try to keep a certain
    /// number of items in memory.
    /// </remarks>
    public sealed class FixedBufferConfiguration : BufferConfiguration
    {
        /// <summary>
        /// Values are stored as passed with no range check; zero prefetch sizes are what the
        /// shorter constructors supply.
        /// </summary>
        private int m_bufferCapacity;

        private int m_passivePreFetchSize;
        private int m_activePreFetchSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedBufferConfiguration"/> class.
        /// </summary>         
        /// <param name="bufferCapacity">
        /// The amount of items that the buffer should have.
        /// </param>        
        public FixedBufferConfiguration(int bufferCapacity)
            : this(bufferCapacity, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedBufferConfiguration"/> class.
        /// </summary>        
        /// <param name="bufferCapacity">
        /// The amount of items that the buffer should have.
        /// </param>
        /// <param name="activePreFetchSize">
        /// The amount of items that will be fetched by active prefetching.
        /// </param>        
        public FixedBufferConfiguration(int bufferCapacity, int activePreFetchSize)
            : this(bufferCapacity, activePreFetchSize, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedBufferConfiguration"/> class.
        /// </summary>        
        /// <param name="bufferCapacity">
        /// The amount of items that the buffer should have.
        /// </param>
        /// <param name="activePreFetchSize">
        /// The amount of items that will be fetched by active prefetching.
        /// </param>        
        /// <param name="passivePreFetchSize">
        /// The amount of items that will be fetched by passive prefetching.
        /// </param>
        public FixedBufferConfiguration(int bufferCapacity, int activePreFetchSize, int passivePreFetchSize)
        {
            m_bufferCapacity = bufferCapacity;
            m_activePreFetchSize = activePreFetchSize;
            m_passivePreFetchSize = passivePreFetchSize;
        }

        /// <summary>
        /// A history length of zero is enough here because no size depends on past requests.
        /// </summary>
        internal override void Initialize(BufferInfo bufferInfo)
        {
            bufferInfo.SetRequestsHistoryLength(0);
        }

        internal override int GetActivePreFetchSize(BufferInfo bufferInfo)
        {
            return m_activePreFetchSize;
        }

        internal override int GetPassivePreFetchSize(BufferInfo bufferInfo)
        {
            return m_passivePreFetchSize;
        }

        internal override int GetBufferCapacity(BufferInfo bufferInfo)
        {
            return m_bufferCapacity;
        }
    }
}
