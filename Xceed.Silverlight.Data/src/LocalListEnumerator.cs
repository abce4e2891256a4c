/*
 * Serves count and jump/move/fetch requests synchronously from an in-memory List<T>.
 * JumpMoveAndFetch maps the source position to an index, with -1 for before-first and Count for
 * after-last. It moves by clamping into [-1, Count], then fetches forward or backward from the
 * landing index and reports where it stopped. Count filters the list with a predicate built from
 * the start position's sort values. Subclasses can supply the list through DataList and change the
 * lookup via GetItemIndex and FindSourcePositionIndex, but Count reads the constructor's list
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	internal class LocalListEnumerator<T> : SyncEnumerator<T>
	{
		private List<T> m_dataList;

		public LocalListEnumerator( List<T> dataList )
		{
			if( dataList == null )
				throw new ArgumentNullException( "dataList" );

			m_dataList = dataList;
		}

		protected virtual List<T> DataList
		{
			get
			{
				return m_dataList;
			}
		}

		/// <summary>
		/// Clamps to [-1, Count], the same sentinels used for before-first and after-last; with
		/// Count 5, index 9 gives 5 and -4 gives -1.
		/// </summary>
		private int LimitBounds( List<T> items, long index )
		{
			return System.Convert.ToInt32( Math.Max( -1L, Math.Min( Convert.ToInt64( items.Count ), index ) ) );
		}

		public override CountResult Count( CountParameters parameters )
		{
			FilterExpressionBase filterExpression = null;
			// A filter applies only when the start position has a sort reference; that sorting is
			// trimmed to the number of sort values present.
			if( ( parameters.StartPosition != null ) && ( parameters.StartPosition.SortingReference.Count > 0 ) )
			{
				var sortValues = parameters.StartPosition.SortValues;
				var sorting = parameters.StartPosition.SortingReference.Take( sortValues.Count ).ToList();

				if( parameters.TargetGroup )
				{
					filterExpression = NavigationFilterUtils.CreateFilterExpression( sorting, sortValues );
				}
				else
				{
					//STARTPOSITION
					bool removeEqualityCheck = parameters.StartPosition.StartPosition == Data.StartPosition.Before;
					filterExpression = NavigationFilterUtils.CreateFilterExpression( sorting, sortValues, false, removeEqualityCheck );
				}
			}

			// Without a filter, the whole list is counted.
			IEnumerable<T> result = m_dataList;
			if( filterExpression != null )
			{
				PredicateBuilder builder = new PredicateBuilder( filterExpression );
				Func<T, bool> predicate = builder.ToPredicate<T>();

				result = result.Where( predicate );
			}

			return new CountResult( result.Count() );
		}

		public override GroupCountResult GroupCount( CountParameters parameters )
		{
			return new GroupCountResult( null );
		}

		public override StatResults GetStatValues( StatParameters parameters )
		{
			// Statistics are not supported; this always throws.
			throw new DataInternalException();
		}

		public override bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems,
			out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount )
		{
			SourcePosition sourcePosition = parameters.SourcePosition;
			long expectedMoveCount = parameters.ExpectedMoveCount;
			int expectedFetchCount = parameters.ExpectedFetchCount;

			this.CheckMoveAndFetchParameters( expectedMoveCount, expectedFetchCount );

			List<T> dataList = this.DataList;

			//obtain the "actual" index of the "source" position
			int sourcePositionIndex = this.FindSourcePositionIndex( sourcePosition, parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );

			// Move
			int fetchedIndex = this.MoveIndex( dataList, sourcePositionIndex, expectedMoveCount );
			actualMoveCount = fetchedIndex - sourcePositionIndex;
			totalCount = new EstimateInt64( dataList.Count );

			// (no fetch) Check more cases		
			if( ( fetchedIndex == -1 ) || ( fetchedIndex == dataList.Count ) ) //either at the beginning or at the end
			{
				fetchedItems = null;

				if( fetchedIndex == -1 )
				{
					endPosition = SourcePosition.BeforeFirst;
					endPositionOffset = new RelativeOffset( 0, ReferencePoint.Begin );
				}
				else
				{
					endPosition = SourcePosition.AfterLast;
					endPositionOffset = new RelativeOffset( 0, ReferencePoint.End );
				}
			}
			// Fetch
			else
			{
				IList<T> localFetchedItems = this.Fetch( dataList, fetchedIndex, expectedFetchCount );

				fetchedItems = localFetchedItems;
				// A short fetch means a boundary was hit; the sign of expectedFetchCount tells
				// which one.
				if( localFetchedItems.Count != Math.Abs( expectedFetchCount ) )
				{
					//we reached the 'end' before getting all items, output a new position that indicates which end (since it's valid)
					if( DataUtils.GetUnit( expectedFetchCount ) == 1 )
					{
						endPosition = SourcePosition.AfterLast;
						endPositionOffset = new RelativeOffset( 0, ReferencePoint.End );
					}
					else
					{
						endPosition = SourcePosition.BeforeFirst;
						endPositionOffset = new RelativeOffset( 0, ReferencePoint.Begin );
					}
				}
				else if( localFetchedItems.Count == 0 )  // no fetch was done & target index is in range
				{
					// A zero-count fetch leaves the end on the landing item, with a 1-based offset
					// from the beginning.
					endPosition = new ItemPosition( dataList[fetchedIndex] );
					endPositionOffset = new RelativeOffset( fetchedIndex + 1, ReferencePoint.Begin );
				}
				else
				{
					endPosition = new ItemPosition( localFetchedItems[( localFetchedItems.Count - 1 )] );
					endPositionOffset = new RelativeOffset( dataList.IndexOf( localFetchedItems[( localFetchedItems.Count - 1 )] ) + 1, ReferencePoint.Begin );
				}
			}

			// True only when both the full move and the full fetch succeeded.
			return ( ( actualMoveCount == expectedMoveCount ) && ( fetchedItems != null ) && ( fetchedItems.Count == Math.Abs( expectedFetchCount ) ) );
		}

		protected virtual int FindSourcePositionIndex( SourcePosition sourcePosition, long expectedMoveCount, int expectedFetchCount )
		{
			if( sourcePosition.IsBeforeFirst )
				return -1;

			if( sourcePosition.IsAfterLast )
				return this.DataList.Count;

			ItemPosition itemPositionSource = sourcePosition as ItemPosition;
			if( itemPositionSource != null )
			{
				T item = ( T )itemPositionSource.Item;
				// An item not found yields -1 from IndexOf, which behaves as before-first.
				int index = GetItemIndex( item );

				return index;
			}

			// PageOffset or PrimaryKey not supported
			throw new DataInternalException();
		}

		protected virtual int GetItemIndex( T item )
		{
			return this.DataList.IndexOf( item );
		}

		protected int MoveIndex( List<T> list, int initialIndex, long expectedMoveCount )
		{
			return this.LimitBounds( list, initialIndex + expectedMoveCount );
		}

		protected IList<T> Fetch( List<T> fetchedList, int firstFetchedIndex, int expectedFetchCount )
		{
			#region PRECONDITIONS
			if( fetchedList == null )
				throw new ArgumentNullException( "fetchedList" );
			#endregion

			// Validate
			if( ( firstFetchedIndex < 0 ) || ( firstFetchedIndex >= fetchedList.Count ) )  // BeforeFirst / AfterLast / PAST_UPPER_BOUND / PAST_LOWER_BOUND / ClosedRange::Out of range / OpenRange::Out of range
			{
				return null;
			}
			if( expectedFetchCount == 0 )
			{
				return new List<T>();
			}

			// Backward example: first 3, count -2 gives last 1, blockOffset 2 and fetchCount 2, so
			// items 2 and 3 are read and reversed to 3, 2. Forward example: first 3, count 4 and
			// Count 5 give last 5 and items 3 and 4, a short fetch.
			int lastFetchedIndex = this.LimitBounds( fetchedList, ( firstFetchedIndex + expectedFetchCount ) );
			int blockOffset = firstFetchedIndex <= lastFetchedIndex ? firstFetchedIndex
			                                       : lastFetchedIndex + 1;  // lastFetchedIndex + expectedFetchCount <= index < firstFetchedIndex && 0 <= lastFetchedIndex < dataLen

			// Fetch
			int fetchCount = Math.Abs( lastFetchedIndex - firstFetchedIndex );
			List<T> resultItems = fetchedList.GetRange( blockOffset, fetchCount );  // OffsetRange
			if( DataUtils.GetUnit( expectedFetchCount ) == -1 )
			{
				resultItems.Reverse();
			}

			return resultItems;
		}
	}
}
