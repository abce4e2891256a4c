/*
 * Describes one completed buffer request: how many items it fetched, how long the response took
 * and when it was made.
 */
using System;

namespace Xceed.Silverlight.Data
{
  internal abstract class BufferRequestInfo
  {
    internal BufferRequestInfo( int fetchSize, TimeSpan responseTime, DateTime timeStamp )
    {
      // The fetch size is stored as a magnitude, so -20 and 20 both record 20; int.MinValue makes
      // Math.Abs throw OverflowException.
      this.FetchSize = Math.Abs( fetchSize );
      this.ResponseTime = responseTime;
      this.TimeStamp = timeStamp;
    }

    public int FetchSize
    {
      get;
      private set;
    }

    public TimeSpan ResponseTime
    {
      get;
      private set;
    }

    public DateTime TimeStamp
    {
      get;
      private set;
    }
  }
}
