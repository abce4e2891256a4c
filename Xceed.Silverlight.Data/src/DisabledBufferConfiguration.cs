/*
 * Turns buffering off. No request history is kept, and the prefetch sizes and the buffer capacity
 * are all reported as zero, whatever BufferInfo is passed in.
 */
namespace Xceed.Silverlight.Data
{
    internal sealed class DisabledBufferConfiguration : BufferConfiguration
    {
        internal DisabledBufferConfiguration()
        {
        }

        internal override void Initialize(BufferInfo bufferInfo)
        {
            bufferInfo.SetRequestsHistoryLength(0);
        }

        internal override int GetActivePreFetchSize(BufferInfo bufferInfo)
        {
            return 0;
        }

        internal override int GetPassivePreFetchSize(BufferInfo bufferInfo)
        {
            return 0;
        }

        internal override int GetBufferCapacity(BufferInfo bufferInfo)
        {
            return 0;
        }
    }
}
