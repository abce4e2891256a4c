/*
 * Adds cache control to the logging wrapper for synchronous data source enumerators. Both
 * constructors reject a child that is not ICachingEnumerator once the base wrapper is built. Each
 * cache member forwards to the child and writes log entries: the getter logs the value it read,
 * and the setters log before and after the call.
 */
namespace Xceed.Silverlight.Data
{
  internal class SyncCachingDebugLogDataSourceEnumerator : SyncDebugLogDataSourceEnumerator, ICachingEnumerator
  {
    #region Constructor...

    public SyncCachingDebugLogDataSourceEnumerator( ISyncDataSourceEnumerator childEnumerator )
      : base( childEnumerator )
    {
      CheckEnumerator( childEnumerator );
    }

    public SyncCachingDebugLogDataSourceEnumerator( ISyncDataSourceEnumerator childEnumerator, System.Action<string> logger )
      : base( childEnumerator, logger )
    {
      CheckEnumerator( childEnumerator );
    }

    /// <summary>
    /// Both constructors share this check; the message takes the interface name from its type, so
    /// it stays correct after a rename.
    /// </summary>
    private static void CheckEnumerator( ISyncDataSourceEnumerator childEnumerator )
    {
      if( !( childEnumerator is ICachingEnumerator ) )
      {
        throw new System.ArgumentException( string.Format( "must implement {0}", typeof( ICachingEnumerator ).Name ), "childEnumerator" );
      }
    }

    #endregion

    #region ICachingDataSourceEnumerator Members

    public int CacheSize
    {
      get
      {
        int cacheSize = ( (ICachingEnumerator)this.ChildEnumerator ).CacheSize;
        LogManager.LogSingle( "CacheSize_get", cacheSize );
        return cacheSize;
      }
    }

    public void SetCacheSize( int size )
    {
      LogManager.LogBefore( "SetCacheSize", size );
      ( (ICachingEnumerator)this.ChildEnumerator ).SetCacheSize( size );
      LogManager.LogAfter( "SetCacheSize", size );
    }

    public void SetCacheSize( int size, double topTrimRatio )
    {
      LogManager.LogBefore( "SetCacheSize", size, topTrimRatio );
      ( (ICachingEnumerator)this.ChildEnumerator ).SetCacheSize( size, topTrimRatio );
      LogManager.LogAfter( "SetCacheSize", size, topTrimRatio );
    }



    #endregion
  }
}
