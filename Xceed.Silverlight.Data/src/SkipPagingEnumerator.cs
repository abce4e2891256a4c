using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	internal class SkipPagingEnumerator<T> : PagingEnumerator<T>
	{
		/// <summary>
		/// Fetches long ranges as several smaller pages, each page continuing from the last item of
		/// the one before.
		/// </summary>
		internal SkipPagingEnumerator( IAsyncEnumerator childEnumerator, Func<int> pageSize )
			: base( childEnumerator, pageSize )
		{ }

		#region Jump Move and Fetch Logic

		private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();

		#region [method] public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state ) [NEW]

		// Since this class is a helper for ScrollableViews, this method will never be called
		// with unusual jumpmove and fetch values (it will always be a single move or a normal page)

		public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state )
		{
			var result = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId, callback, state, parameters );

			// Per the comment above, parameters are expected to be a single move or a normal page.
			CheckMoveAndFetchParameters( parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );

			bool isFirstPage = true;
			var currentItems = new List<T>();
			EstimateInt64 totalItemsCount = null;
			long? actualMoveCount = null;

			int remainingItemsCount = parameters.ExpectedFetchCount;

			Func<AsyncCallback, object, IAsyncResult> getPage = null;
			getPage = ( cb, st ) =>
			{
				// Each page asks for at most the page size of what is left.
				int fetchCount = GetFetchCount( remainingItemsCount );

				JumpMoveAndFetchParameters fetchParameters;
				if( isFirstPage )
				{
					isFirstPage = false;
					// Only the first page uses the caller's move; later pages move one unit past
					// the last item fetched so far and then fetch.
					fetchParameters = parameters.CreateWithNewFetchCount( fetchCount );
				}
				else
				{
					// Create a new ItemPosition, with the last item as the source position.

					SourcePosition sourcePosition = new ItemPosition( currentItems.Last() );

					fetchParameters = new JumpMoveAndFetchParameters( sourcePosition, DataUtils.GetUnit( fetchCount ), fetchCount, parameters.ApproximateMove, parameters.Context );
				}

				return base.BeginJumpMoveAndFetch( fetchParameters, cb, st );
			};

			Func<AsyncResult, IAsyncResult, DependentCallResult> getNextPage = null;
			getNextPage = ( par, iar ) =>
			{
				var asyncResult = ( JumpMoveAndFetchAsyncResult )par;
				var pageResult = base.EndJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )iar );

				// Disposal or a missing page result ends the loop with no result.
				if( m_disposed || pageResult == null )
					return new DependentCallResult( null );

				// Update the items and check if we're done

				if( pageResult.TotalCount != null )
					totalItemsCount = pageResult.TotalCount;
				else if( totalItemsCount != null )
					totalItemsCount = totalItemsCount.ToEstimate();

				// The move count from the first page is kept, since later pages only step one
				// item.
				if( actualMoveCount == null )
					actualMoveCount = pageResult.ActualMoveCount;

				if( pageResult.FetchedItems != null )
				{
					var pageItems = pageResult.FetchedItems;

					currentItems.AddRange( pageItems );

					// Adjust the count by the actual number of items we found in the page

					remainingItemsCount -= pageItems.Count * pageResult.GetFetchUnit();
				}

				// Check if we have finished our loop

				if( ( pageResult.Result == false ) || ( remainingItemsCount == 0 ) )
				{
					// We're done; return the final result

					bool isSuccess = pageResult.Result && ( remainingItemsCount == 0 );
					// A partial result still returns the items gathered so far; only a failure
					// with nothing fetched returns null.
					var itemResults = ( isSuccess || ( currentItems.Count > 0 ) ) ? ( ICollection<T> )currentItems : null;

					return new DependentCallResult(
						new JumpMoveAndFetchResult<T>( asyncResult,
							actualMoveCount,
							itemResults,
							isSuccess,
							pageResult.EndPositionObject,
							pageResult.EndPositionOffset,
							totalItemsCount ) );
				}
				else
				{
					// We need to fetch another page

					return new DependentCallResult( null, getPage, getNextPage );
				}
			};

			result.Start( getPage, getNextPage );
			return result;
		}

		#endregion


		#region [method] public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult ) [NEW]

		public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
		{
			AsyncResultsExtensions.ValidateCallEnd( asyncResult, SkipPagingEnumerator<T>.JumpMoveAndFetchCallId );

			return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
		}

		#endregion


		#region [method] protected override void Dispose( bool disposing ) [NEW]

		protected override void Dispose( bool disposing )
		{
			// Page callbacks check this flag, so the loop stops at the next page after disposal.
			m_disposed = true;
			base.Dispose( disposing );
		}

		#endregion

		#endregion
		private bool m_disposed;
	}
}
