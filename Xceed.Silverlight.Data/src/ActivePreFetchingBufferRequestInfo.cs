/*
 * Records a buffer request made during active pre-fetching, passing its fetch size, response time
 * and timestamp straight to the base record.
 */
using System;

namespace Xceed.Silverlight.Data
{
  internal sealed class ActivePreFetchingBufferRequestInfo : BufferRequestInfo
  {
    internal ActivePreFetchingBufferRequestInfo( int fetchSize, TimeSpan responseTime, DateTime timeStamp )
      : base( fetchSize, responseTime, timeStamp )
    {
    }
  }
}
