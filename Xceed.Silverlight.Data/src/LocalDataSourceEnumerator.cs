#if ! NETFX_CORE == false
#else
#if !SILVERLIGHT == false
#else
#endif
#endif
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  internal class LocalDataSourceEnumerator : DataSourceEnumeratorBase, ICachingEnumerator
  {
    #region Constructors

    /// <summary>
    /// Creates a LocalDataSourceEnumerator based on the specified arguments.
    /// </summary>
    /// <param name="childEnumerator">The enumerator to iterate to access the objects.</param>
    /// <param name="dataSourceHelper">The helper used for paging and grouping.</param>
    /// <param name="groupHandler">The handle to use for grouping operations.</param>
    internal LocalDataSourceEnumerator( IAsyncEnumerator<DataPath> childEnumerator, IEnumerable<GroupCacheEnumeratorBase> groupCacheEnumerators, IGroupDataHelper dataSourceHelper, GroupHandler groupHandler ) : base( childEnumerator, groupCacheEnumerators, null, dataSourceHelper, groupHandler )
		{
			m_cacheEnumerator = childEnumerator as CacheEnumerator;
    }



    #endregion Constructors

    #region Public Properties

    #region CacheSize Property

    int ICachingEnumerator.CacheSize
    {
      get
      {
        return m_cacheSize;
      }
    }

    void ICachingEnumerator.SetCacheSize( int size )
    {
      if ( m_cacheEnumerator != null )
      {
        m_cacheEnumerator.SetCacheSize( size, base.CurrentPosition );
        m_cacheSize = m_cacheEnumerator.CacheSize;
      }
      else
        m_cacheSize = size;
    }

    void ICachingEnumerator.SetCacheSize( int size, double topTrimRatio )
    {
      if ( m_cacheEnumerator != null )
      {
        m_cacheEnumerator.SetCacheSize( size, topTrimRatio );
        m_cacheSize = m_cacheEnumerator.CacheSize;
      }
      else
        m_cacheSize = size;
    }

    #endregion CacheSize Property

    #endregion Public Properties

    #region Private Fields

    int m_cacheSize;
    readonly CacheEnumerator m_cacheEnumerator;

    #endregion Private Fields

  }
}
