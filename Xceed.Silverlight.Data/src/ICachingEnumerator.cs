namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Provides methods and properties used to enumerate the items of a data source and cache them.
	/// </summary>
    internal interface ICachingEnumerator
    {
		/// <summary>
		/// Gets the number of items stored in the cache.
        /// </summary>
		/// <value>The number of items stored in the cache.</value>
        int CacheSize { get; }

		/// <summary>
		/// Sets the size of the cache.
		/// </summary>
		/// <param name="size">The size the cache must be.</param>
        void SetCacheSize( int size );

		/// <summary>
		/// Sets the size of the cache.
		/// </summary>
		/// <param name="size">The size the cache must be.</param>
		/// <param name="topTrimRatio">When trimming items from a bottom direction, the number of items removed from the top cache.</param>
        void SetCacheSize( int size, double topTrimRatio );
    }
}
