using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Cache of grouped rows that swaps placeholder rows and placeholder totals for real ones when
	/// a background operation completes, and finds positions inside the cache.
	/// </summary>
	internal class ReactiveCacheEnumerator : GroupCacheEnumeratorBase
	{
		#region [task] internal event EventHandler<OperationCompletedEventArgs<DataPath>> OperationCompleted [NEW]

		internal event EventHandler<OperationCompletedEventArgs<DataPath>> OperationCompleted;

		#endregion


		private ReactiveDataPathEnumerator ReactiveEnumerator { get { return ( ReactiveDataPathEnumerator )( ( SyncToAsyncEnumerator<DataPath> )this.ChildEnumerator ).ChildEnumerator; } }
		// *************************************** CONSTRUCTORS & METHODS ***************************************

		internal ReactiveCacheEnumerator( ReactiveDataPathEnumerator reactiveDataPathEnumerator, ReactiveDataHelper dataHelper, int cacheSize )
			: base( new SyncToAsyncEnumerator<DataPath>( reactiveDataPathEnumerator ), dataHelper, dataHelper, dataHelper, cacheSize )
		{
			if( dataHelper == null )
				throw new ArgumentNullException( "dataHelper" );

			this.m_dataHelper = dataHelper;
			// A fetch is only performed for items still held in this cache.
			reactiveDataPathEnumerator.ShouldPerformFetchDelegate = new Func<DataPath, bool>( base.CachedItems.Contains );
			reactiveDataPathEnumerator.OperationCompleted += this.OnOperationCompleted;
		}

		private void OnOperationCompleted( object sender, OperationCompletedEventArgs<DataPath> e )
		{
			if( e == null )
				return;

			lock( this.SyncRoot )
			{
				// Only care about events launched for the current context

				if( this.MatchCurrentContext( e.Context ) )
				{
					if( e.Action == ReactiveOperationCompleteAction.Item )
						this.OnItemsOperationCompleted( e );
					else
						this.OnStatResultOperationCompleted( e );
				}
			}

			var handler = this.OperationCompleted;
			if( handler != null )
				handler( this, e );
		}

		private void OnStatResultOperationCompleted( OperationCompletedEventArgs<DataPath> e )
		{
			// The keys are copied first because entries are reassigned while looping over them.
			IEnumerable<StatParameters> cachedStatsParams = this.CachedStatResults.Keys.ToList();
			foreach( StatParameters statsParam in cachedStatsParams )
			{
				var cachedResult = this.CachedStatResults[ statsParam ];
				// Only the exact placeholder instance is replaced; other results held for the same
				// parameters stay as they are.
				if( Object.ReferenceEquals( e.DummyStatResults, cachedResult ) )
					this.CachedStatResults[ statsParam ] = e.RealStatResults;
			}
		}

		private void OnItemsOperationCompleted( OperationCompletedEventArgs<DataPath> e )
		{
			// Replace items

			if( e.Replacements != null )
			{
				// If a replace item was part of the cache, it's type must have
				// changed.  So, remove it from the cache and then re-insert the
				// new item.

				foreach( var replacement in e.Replacements )
				{
					// The replacement goes to the same index so the order of the cache does not
					// change.
					int index = this.CachedItems.IndexOf( replacement.Item1 );
					if( index != -1 )
					{
						this.CachedItems.RemoveAt( index );
						this.CachedItems.Insert( index, replacement.Item2 );
					}
				}
			}

			if( ( e.Deletions != null ) && ( e.Deletions.Count > 0 ) )
			{
				// Determine the index of the first and last deletion in the cache

				int firstDeletionIndex = this.CachedItems.Count;
				int lastDeletionIndex = -1;

				foreach( DataPath deletion in e.Deletions )
				{
					int index = this.CachedItems.IndexOf( deletion );
					if( index >= 0 )
					{
						firstDeletionIndex = Math.Min( firstDeletionIndex, index );
						lastDeletionIndex = Math.Max( lastDeletionIndex, index );
					}
				}

				// Deletions reported before the start trim the front of the cache up to the last
				// deleted index; otherwise everything from the first deleted index to the end is
				// dropped.
				if( e.Operation.EndPositionObject.IsBeforeFirst == true )
				{
					// In this case, we know that items at the beginning of the cache were deleted.  We
					// will remove them and adjust our estimate of the beginning.

					if( lastDeletionIndex >= 0 )
					{
						// Last deletion index is exclusive

						this.CachedItems.RemoveRange( 0, lastDeletionIndex + 1 );
						this.UpdateCountInformation( new RelativeOffset( 1, ReferencePoint.Beginning ), e.Operation.TotalCount );
					}
				}
				else
				{
					// We know that items at the end of the cache were deleted.  We
					// will remove them and adjust our estimate of the ending.

					if( firstDeletionIndex < this.CachedItems.Count )
					{
						// With 10 cached items and a first deletion at 6, items 6 to 9 are removed
						// and the end is placed 6 items from the current point.
						this.CachedItems.RemoveRange( firstDeletionIndex, this.CachedItems.Count - firstDeletionIndex );
						this.UpdateCountInformation( new RelativeOffset( firstDeletionIndex, ReferencePoint.Current ), e.Operation.TotalCount );
					}
				}
			}
			else
			{
				// First, compute the starting and ending offsets.

				EstimateInt64 startingOffset;
				RelativeOffset endingOffset;
				// Without deletions only the ending offset is needed; the starting offset is
				// computed but not used.
				ExtractIndexes( e.Context, e.Operation, out startingOffset, out endingOffset );

				// Now, adjust the cache with the new information
				this.UpdateCountInformation( endingOffset, e.Operation.TotalCount );
			}

			// Spread the new values into the cache; this will ensure that a group header
			// that previously contained a dummy value will now correctly get it's real
			// value even if it was never fetched.

			if( e.Replacements != null )
			{
				// Spreading runs after removals so it works on the final cache contents.
				foreach( var replacement in e.Replacements )
				{
					this.SpreadNewValuesIntoCache( replacement.Item1, replacement.Item2 );
				}
			}
		}

		private void SpreadNewValuesIntoCache( DataPath oldItem, DataPath newItem )
		{
			// The real item is searched, because the placeholder was already replaced in the cache
			// above.
			int index = this.CachedItems.IndexOf( newItem );
			if( index < 0 )
				return;

			int indexCount = this.CachedItems.Count;

			// A fresh copy is used for each direction because InitializeParentFrom may write its
			// levels into the targets.
			DataPath pathWrapper = this.ReactiveEnumerator.DataItemFactory.CreateInstance( newItem );
			for( int i = index - 1; i >= 0; i-- )
			{
				DataPath datapath = CachedItems[ i ];
				// Neighbours are walked outward until one is already fully loaded, which marks the
				// end of the rows still sharing placeholder parents.
				if( !InitializeParentFrom( datapath, pathWrapper ) )
					break;
			}

			pathWrapper = this.ReactiveEnumerator.DataItemFactory.CreateInstance( newItem );
			for( int i = index + 1; i < indexCount; i++ )
			{
				DataPath datapath = CachedItems[ i ];
				if( !InitializeParentFrom( datapath, pathWrapper ) )
					return;
			}
		}

		private bool InitializeParentFrom( DataPath target, DataPath source )
		{
			// Check to see if we need to initialize target

			if( IsCompletelyInitialized( target ) )
				return false;

			// Ignore the last item in the source because this is
			// the item that has been initialized.

			int depth = Math.Min( target.Depth, source.Depth ) - 1;
			// The last level of the source is skipped, so for a source of depth 3 only levels 0
			// and 1 are copied to the neighbour.
			for( int i = 0; i < depth; i++ )
			{
				// A loaded target level is only overwritten by a loaded source level, never by a
				// placeholder.
				if( source[ i ].IsLoaded || !target[ i ].IsLoaded )
					target[ i ] = source[ i ];
			}

			return true;
		}

		private bool IsCompletelyInitialized( DataPath item )
		{
			for( int i = item.Depth - 1; i > -1; i-- )
			{
				if( !item[ i ].IsLoaded )
					return false;
			}

			return true;
		}


		// This is called by the owning scrollable view when the
		// Down or PageDown key is pressed.  We use this as a signal that
		// we should update our cached item templates.

		public void SetNextItemTemplate( DataPath template )
		{
			this.m_useCacheNextItemTemplate = true;
			this.m_cacheNextItemTemplate = template;
		}

		// This is called by the owning scrollable view when the
		// Up or PageUp key is pressed.  We use this as a signal that
		// we should update our cached item templates.

		public void SetPreviousItemTemplate( DataPath template )
		{
			this.m_useCachePreviousItemTemplate = true;
			this.m_cachePreviousItemTemplate = template;
		}

		protected override JumpMoveAndFetchAsyncResult BeginChildJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
		{
			// Determine if we need to adjust item templates

			int increment = ( parameters.ExpectedMoveCount > 0 ) ? DataUtils.GetUnit( parameters.ExpectedMoveCount ) : DataUtils.GetUnit( parameters.ExpectedFetchCount );
			bool changeNextTemplate = false;
			bool changePreviousTemplate = false;

			// An empty cache gives no index, so the direction alone decides which template
			// applies.
			if( this.CachedItems.Count == 0 )
			{
				// If we have no cached items then we might be requesting
				// the very first items.

				changeNextTemplate = increment > 0;
				changePreviousTemplate = increment < 0;
			}
			else
			{
				int? index = this.FindIndex( this.GetContext( parameters ), parameters.SourcePosition, parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );
				if( index != null )
				{
					// A request that starts inside the cache should have been served from it,
					// hence the exception for a start in the range 0 to Count - 1.
					long newStartOffset = index.Value + parameters.ExpectedMoveCount;
					// The end is inclusive; a fetch of 5 from offset 10 ends at 14, a fetch of -5
					// ends at 6.
					long newEndOffset = newStartOffset + ( parameters.ExpectedFetchCount - DataUtils.GetUnit( parameters.ExpectedFetchCount ) );

					if( ( newStartOffset >= 0 ) && ( newStartOffset < this.CachedItems.Count ) )
						throw new DataInternalException();

					// The next template applies when the requested range touches the index just
					// past the cache end; the previous template applies when it touches index 0.
					changeNextTemplate = ( ( ( newStartOffset <= this.CachedItems.Count ) && ( newEndOffset >= this.CachedItems.Count ) ) ||
						( ( newStartOffset >= this.CachedItems.Count ) && ( newEndOffset <= this.CachedItems.Count ) ) );
					changePreviousTemplate = ( ( ( newStartOffset <= 0 ) && ( newEndOffset >= 0 ) ) || ( ( newStartOffset >= 0 ) && ( newEndOffset <= 0 ) ) );
				}
			}

			// Update our item templates so that we produce items that are
			// compatible with those on either side of the move area and our
			// selection is correctly preserved.

			if( changeNextTemplate && this.m_useCacheNextItemTemplate )
				this.ReactiveEnumerator.SetItemTemplateOverride( this.m_cacheNextItemTemplate );
			else if( changePreviousTemplate && this.m_useCachePreviousItemTemplate )
				this.ReactiveEnumerator.SetItemTemplateOverride( this.m_cachePreviousItemTemplate );

			// Proceed as we normally would

			JumpMoveAndFetchAsyncResult result = base.BeginChildJumpMoveAndFetch( parameters, userCallback, asyncState );

			// Templates apply to a single request only, so both are reset whether they were used
			// or not.
			this.m_useCacheNextItemTemplate = false;
			this.m_useCachePreviousItemTemplate = false;
			this.m_cacheNextItemTemplate = null;
			this.m_cachePreviousItemTemplate = null;

			this.ReactiveEnumerator.ClearItemTemplateOverride();

			return result;
		}

		protected override void PathExpanded( DataPath path )
		{
			// If this is a cached item, then we want to set our next item
			// template in order to ensure correct selection.

			int index = this.CachedItems.IndexOf( path );
			// An expanded group header in the cache becomes the template for the rows fetched
			// below it.
			if( index != -1 )
				this.SetNextItemTemplate( path );

			base.PathExpanded( path );
		}

		protected override int? FindIndex( DataSourceContext context, SourcePosition sourcePosition, long moveCount, int fetchCount )
		{
			if( sourcePosition is DummyPosition<DataPath> )
			{
				DummyPosition<DataPath> dummyPosition = ( DummyPosition<DataPath> )sourcePosition;
				DataPath item;
				long offset;
				SourcePosition newPosition;
				bool isAfterLast;
				Func<DataPath, SourcePosition> createNewPosition;

				// When the placeholder position resolves to an item, that item's cache index plus
				// the offset is used; otherwise the new position is searched through the base
				// lookup.
				if( DataUtils.ResolvePosition( dummyPosition, false, out newPosition, out item, out offset, out isAfterLast, out createNewPosition ) )
				{
					int index = -1;
					lock( this.SyncRoot )
					{
						if( this.MatchCurrentContext( context ) == true )
							index = this.CachedItems.IndexOf( item );
					}

					if( index >= 0 )
						return Convert.ToInt32( index + offset );
					else
						return null;
				}
				else
				{
					int? foundIndex = base.FindIndex( context, newPosition, moveCount, fetchCount );
					if( foundIndex != null )
						return Convert.ToInt32( foundIndex.Value + offset );
					else
						return null;
				}
			}
			else if( sourcePosition is DependentPosition<DataPath> )
			{
				// We don't support this.

				return null;
			}

			return base.FindIndex( context, sourcePosition, moveCount, fetchCount );
		}

		protected override int? FindIndex( DataSourceContext context, DataPath targetItem, long moveCount, int fetchCount )
		{
			int index;

			lock( this.SyncRoot )
			{
				// Ensure that something is in the cache and that the context for the cache is correct

				List<DataPath> items = this.CachedItems;

				if( ( items.Count == 0 ) || ( this.MatchCurrentContext( context ) == false ) )
					return null;

				// Check to see if the item is directly in the cache

				index = items.IndexOf( targetItem );
				if( index >= 0 )
					return index;

				// Don't find a valid position for a dummy object
				if( this.m_dataHelper.IsDummy( targetItem ) )
					return null;

				// If we can't find the item via it's index (likely due to an insertion operation having occurred since
				// the item was created) then we perform a search for it using the in memory set of cached items

				int lowerBound, upperBound;
				this.FindComparableItemsBounds( items, out lowerBound, out upperBound );

				// Check for no comparable items found

				if( lowerBound >= upperBound )
					return null;

				// Find the index of the SourcePosition iteratively searching the range of non-dummy items in the cache

				index = items.BinarySearch( lowerBound, upperBound - lowerBound, targetItem, new ItemComparer( context, this.m_dataHelper ) );
				if( index < 0 )
				{
					// If the position wasn't found, we need to adjust the move/fetch quantities

					index = ~index;
					return this.AdjustFindIndex( index, moveCount, fetchCount, true );
				}
			}

			return index;
		}

		protected override int? FindIndex( DataSourceContext context, SortPosition sortPosition, long moveCount, int fetchCount )
		{
			int index;

			lock( this.SyncRoot )
			{
				// Ensure that something is in the cache and that the context for the cache is correct

				List<DataPath> items = this.CachedItems;

				if( ( items.Count == 0 ) || ( this.MatchCurrentContext( context ) == false ) )
					return null;

				int lowerBound, upperBound;
				this.FindComparableItemsBounds( items, out lowerBound, out upperBound );

				// Check for no comparable items found

				if( lowerBound >= upperBound )
					return null;

				// Find the index of the SourcePosition iteratively searching the range of non-dummy items in the cache

				var comparer = new SortPositionComparer( context, this.m_dataHelper, sortPosition );
				index = items.BinarySearch( lowerBound, upperBound - lowerBound, comparer.Target, comparer );
				if( index < 0 )
				{
					// If the position wasn't found, we need to adjust the move/fetch quantities

					index = ~index;
					// The insertion point is treated as exact only when the sort position gives a
					// value for every column of the current sort order.
					bool isCompleteSortOrder = context.GetCurrentCompleteSortOrder().Count() == sortPosition.SortValues.Count;
					return this.AdjustFindIndex( index, moveCount, fetchCount, isCompleteSortOrder );
				}
			}

			return index;
		}

		protected sealed override DataSourceContext GetCurrentContext()
		{
			return this.m_dataHelper.GetContext();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing == true )
			{
				// A new delegate over the same method and target compares equal, so only the
				// delegate set by this cache is cleared.
				if( this.ReactiveEnumerator.ShouldPerformFetchDelegate == new Func<DataPath, bool>( CachedItems.Contains ) )
					this.ReactiveEnumerator.ShouldPerformFetchDelegate = null;

				this.ReactiveEnumerator.OperationCompleted -= this.OnOperationCompleted;
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Finds the range [lowerBound, upperBound) of real rows, assuming placeholders sit only at
		/// the start or the end of the cache; an empty or all-placeholder cache yields lowerBound
		/// &gt; upperBound.
		/// </summary>
		private void FindComparableItemsBounds( List<DataPath> items, out int lowerBound, out int upperBound )
		{
			if( items == null )
				throw new ArgumentNullException( "items" );

			// Set some defaults

			lowerBound = Int32.MaxValue;
			upperBound = Int32.MinValue;

			// Ensure that something is in the cache

			if( items.Count == 0 )
				return;

			// Check if the first item or last item is a dummy

			bool firstIsDummy = this.m_dataHelper.IsDummy( items.First() );
			bool lastIsDummy = this.m_dataHelper.IsDummy( items.Last() );

			// Check for no comparable items found

			if( firstIsDummy && lastIsDummy )
				return;

			// Set the initial range

			lowerBound = 0;
			upperBound = items.Count;

			// Try to optimize the size of the cache range

			if( firstIsDummy || lastIsDummy )
			{
				DummyDelimiter delimiter = new DummyDelimiter( this.m_dataHelper, firstIsDummy );
				// The delimiter never returns 0, so the search always fails and its complement is
				// the boundary between placeholders and real rows.
				int index = items.BinarySearch( delimiter.Target, delimiter );
				index = ~index;

				if( firstIsDummy )
					lowerBound = index;
				else
					upperBound = index;
			}
		}

		private readonly ReactiveDataHelper m_dataHelper;
		private DataPath m_cacheNextItemTemplate;
		private DataPath m_cachePreviousItemTemplate;
		private bool m_useCacheNextItemTemplate;
		private bool m_useCachePreviousItemTemplate;

		private class ItemComparer : IComparer<DataPath>
		{
			// *************************************** CONSTRUCTORS & METHODS ***************************************

			internal ItemComparer( DataSourceContext context, ReactiveDataHelper comparer )
			{
				if( context == null )
					throw new ArgumentNullException( "context" );
				if( comparer == null )
					throw new ArgumentNullException( "comparer" );

				this.m_context = context;
				this.m_comparer = comparer;
			}

			public int Compare( DataPath x, DataPath y )
			{
				// We should not have dummy items at this point

				if( this.m_comparer.IsDummy( x ) || this.m_comparer.IsDummy( y ) )
					throw new NotSupportedException();

				return this.m_comparer.Compare( this.m_context, x, y );
			}

			private readonly DataSourceContext m_context;
			private readonly ReactiveDataHelper m_comparer;
		}

		/// <summary>
		/// Comparer for a binary search with no real item to look for: the shared empty path stands
		/// in as the target, and comparisons with it are routed to CompareTarget.
		/// </summary>
		private abstract class FakeTargetComparer : IComparer<DataPath>
		{
			#region Target Property

			public DataPath Target
			{
				get { return FakeTarget; }
			}

			#endregion

			protected abstract int CompareTarget( DataPath item );
			protected abstract int CompareItems( DataPath x, DataPath y );

			protected FakeTargetComparer()
			{ }

			public int Compare( DataPath x, DataPath y )
			{
				// Is this comparison with the target?

				if( Object.ReferenceEquals( x, this.Target ) )
					return this.CompareTarget( y );

				// The sign is flipped because the target is the second argument here.
				if( Object.ReferenceEquals( y, this.Target ) )
					return -this.CompareTarget( x );

				// Normal comparison

				return this.CompareItems( x, y );
			}

			private static readonly DataPath FakeTarget;

			static FakeTargetComparer()
			{
				FakeTarget = new DataPath( new DataItem[ 0 ] );
			}
		}

		private class SortPositionComparer : FakeTargetComparer
		{
			// *************************************** CONSTRUCTORS & METHODS ***************************************

			internal SortPositionComparer( DataSourceContext context, ReactiveDataHelper comparer, SortPosition position )
			{
				if( context == null )
					throw new ArgumentNullException( "context" );
				if( comparer == null )
					throw new ArgumentNullException( "comparer" );
				if( position == null )
					throw new ArgumentNullException( "position" );

				this.m_context = context;
				this.m_comparer = comparer;
				this.m_position = position;
			}

			/// <summary>
			/// Placeholders always rank below the sort position.
			/// </summary>
			protected override int CompareTarget( DataPath item )
			{
				// If the item is a dummy, always treat dummies as the lesser item

				if( this.m_comparer.IsDummy( item ) )
					return -1;

				return this.m_comparer.Compare( this.m_context, this.m_position, item );
			}

			protected override int CompareItems( DataPath x, DataPath y )
			{
				// If the either item is a dummy, always treat dummies as the lesser item 

				if( this.m_comparer.IsDummy( x ) || this.m_comparer.IsDummy( y ) )
					return -1;

				// Normal comparison

				return this.m_comparer.Compare( this.m_context, x, y );
			}

			private readonly DataSourceContext m_context;
			private readonly ReactiveDataHelper m_comparer;
			private readonly SortPosition m_position;
		}

		private class DummyDelimiter : FakeTargetComparer
		{
			// *************************************** CONSTRUCTORS & METHODS ***************************************

			internal DummyDelimiter( ReactiveDataHelper comparer, bool isFirstItemADummy )
			{
				if( comparer == null )
					throw new ArgumentNullException( "comparer" );

				this.m_comparer = comparer;
				this.m_isFirstItemADummy = isFirstItemADummy;
			}

			/// <summary>
			/// Items on the same side as the placeholder end rank before the target and the rest
			/// after it, which puts the split at the boundary.
			/// </summary>
			protected override int CompareTarget( DataPath item )
			{
				if( this.m_comparer.IsDummy( item ) != this.m_isFirstItemADummy )
					return -1;

				return 1;
			}

			protected override int CompareItems( DataPath x, DataPath y )
			{
				// Should never happen

				throw new InvalidOperationException();
			}

			private readonly ReactiveDataHelper m_comparer;
			private readonly bool m_isFirstItemADummy;
		}
	}
}
