/*
 * Presents an asynchronous data source enumerator that also caches as a synchronous enumerator
 * with cache control. The constructor rejects any enumerator that does not implement
 * ICachingEnumerator. The cache members forward to the child by casting it to that interface.
 */
namespace Xceed.Silverlight.Data
{
  internal class SyncCachingDataSourceEnumerator : SyncDataSourceEnumerator, ICachingEnumerator
  {
    #region Constructor...

    internal SyncCachingDataSourceEnumerator( DataSourceEnumeratorBase asyncEnumerator )
      : base( asyncEnumerator )
    {
      if( !( asyncEnumerator is ICachingEnumerator ) )
      {
        throw new System.ArgumentException( "must implement ICachingEnumerator", "asyncEnumerator" );
      }
    }

    #endregion

    #region ICachingDataSourceEnumerator Members

    public int CacheSize
    {
      get { return ( (ICachingEnumerator)this.ChildEnumerator ).CacheSize; }

    }

    public void SetCacheSize( int size )
    {
      ( (ICachingEnumerator)this.ChildEnumerator ).SetCacheSize( size );
    }

    public void SetCacheSize( int size, double topTrimRatio )
    {
      ( (ICachingEnumerator)this.ChildEnumerator ).SetCacheSize( size, topTrimRatio );
    }



    #endregion
  }
}
