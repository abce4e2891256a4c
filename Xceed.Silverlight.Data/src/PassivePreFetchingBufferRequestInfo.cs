/*
 * Records a passive prefetch request. Alongside the base fetch data, it keeps the initial fetch
 * size as a non-negative magnitude.
 */
using System;

namespace Xceed.Silverlight.Data
{
    internal sealed class PassivePreFetchingBufferRequestInfo : BufferRequestInfo
    {
        internal PassivePreFetchingBufferRequestInfo(int fetchSize, int initialFetchSize, TimeSpan responseTime, DateTime timeStamp)
            : base(fetchSize, responseTime, timeStamp)
        {
            InitialFetchSize = Math.Abs(initialFetchSize);
        }

        public int InitialFetchSize { get; private set; }
    }
}
