/*
 * Records a successful buffer request, adding an inline count, stored unchanged, to the base fetch
 * size, response time and timestamp.
 */
using System;

namespace Xceed.Silverlight.Data
{
    internal sealed class SuccessBufferRequestInfo : BufferRequestInfo
    {
        internal SuccessBufferRequestInfo(int fetchSize, int inlineCount, TimeSpan responseTime, DateTime timeStamp) 
            : base(fetchSize, responseTime, timeStamp)
        {
            InlineCount = inlineCount;
        }

        internal int InlineCount { get; private set; }
    }
}
