using System;
using System.Linq;
using System.Collections.Generic;

#if !WPF
namespace Xceed.Silverlight.Data
#else
using Xceed.Silverlight.Data;
namespace Xceed.Wpf.Data
#endif
{
	internal class OneWayEnumerator<T> : AsyncParentEnumerator<T>
    {
		internal OneWayEnumerator( IAsyncEnumerator childEnumerator )
            : base( childEnumerator )
        {
        }

		public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state )
		{
			this.CheckMoveAndFetchParameters( parameters.ExpectedMoveCount, parameters.ExpectedFetchCount );

			var asyncResult = new JumpMoveAndFetchAsyncResult( OneWayEnumerator<T>.JumpMoveAndFetchCallId, callback, state, parameters );
			if( !this.HandleOneWayAction( asyncResult, parameters ) && !this.HandleTwoWayAction( asyncResult, parameters ) )
				throw new DataInternalException();

			return asyncResult;
		}

		public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( OneWayEnumerator<T>.JumpMoveAndFetchCallId );
			return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
		}

		protected override void Dispose( bool disposing )
        {
			this.m_disposed = true;
            base.Dispose( disposing );
        }

		private bool HandleOneWayAction( JumpMoveAndFetchAsyncResult asyncResult, JumpMoveAndFetchParameters parameters )
		{
			long moveCount = parameters.ExpectedMoveCount;
			int fetchCount = parameters.ExpectedFetchCount;

			if( moveCount != 0 && fetchCount != 0 && DataUtils.IsQueryingForward( moveCount, fetchCount ) != DataUtils.IsQueryingForward( 0, fetchCount ) )
				return false;

			Func<AsyncCallback, object, IAsyncResult> callMethod = ( cb, st ) => this.BeginJumpMoveAndFetchOneWay( parameters, cb, st );
			Func<AsyncResult, IAsyncResult, DependentCallResult> callResult = ( par, iar ) => this.EndJumpMoveAndFetchOneWay( (JumpMoveAndFetchAsyncResult)iar );
			asyncResult.Start( callMethod, callResult );
			return true;
		}

		private bool HandleTwoWayAction( JumpMoveAndFetchAsyncResult asyncResult, JumpMoveAndFetchParameters parameters )
		{
			long moveCount = parameters.ExpectedMoveCount;
			int fetchCount = parameters.ExpectedFetchCount;

			if( moveCount == 0 || fetchCount == 0 || DataUtils.IsQueryingForward( moveCount, fetchCount ) == DataUtils.IsQueryingForward( 0, fetchCount ) )
				return false;

			//check potential optimizations for moves going backwards + fetch going forwards
			if( this.HandleTwoWayActionReversed( asyncResult, parameters ) )
				return true;

			Func<AsyncCallback, object, IAsyncResult> callMethod = ( cb, st ) => this.BeginJumpMoveAndFetchTwoWays( parameters, cb, st );
			Func<AsyncResult, IAsyncResult, DependentCallResult> callResult = ( par, iar ) => this.EndJumpMoveAndFetchTwoWays( (JumpMoveAndFetchAsyncResult)iar );
			asyncResult.Start( callMethod, callResult );
			return true;
		}

		private bool HandleTwoWayActionReversed( JumpMoveAndFetchAsyncResult asyncResult, JumpMoveAndFetchParameters parameters )
		{
			long moveCount = parameters.ExpectedMoveCount;
			int fetchCount = parameters.ExpectedFetchCount;

			if( moveCount == 0 || fetchCount == 0 || DataUtils.IsQueryingForward( moveCount, fetchCount ) == DataUtils.IsQueryingForward( 0, fetchCount ) )
				return false;

			SourcePosition sourcePosition = parameters.SourcePosition;
			if( !sourcePosition.IsOutOfBound )
			{ //out of bound positions always use the reversed action
				long absMove = Math.Abs( moveCount );
				int absFetch = Math.Abs( fetchCount );

				if( absMove < absFetch - 1 )
					return false;

				if( absMove < absFetch && sourcePosition is SortPosition )
					return false;
			}

			Func<AsyncCallback, object, IAsyncResult> callMethod = ( cb, st ) => this.BeginJumpMoveAndFetchTwoWaysReversed( parameters, cb, st );
			Func<AsyncResult, IAsyncResult, DependentCallResult> callResult = ( par, iar ) => this.EndJumpMoveAndFetchTwoWaysReversed( (JumpMoveAndFetchAsyncResult)iar );
			asyncResult.Start( callMethod, callResult );
			return true;
		}

		private JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetchOneWay( JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state )
		{
			//called when MoveCount or FetchCount is 0, or when both go in the same direction
			Func<AsyncCallback, object, IAsyncResult> callMethod = ( cb, st ) => base.BeginJumpMoveAndFetch( parameters, cb, st );
			Func<AsyncResult, IAsyncResult, DependentCallResult> callResult = ( par, iar ) => new DependentCallResult( base.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)iar ) );

			var asyncResult = new JumpMoveAndFetchAsyncResult( OneWayEnumerator<T>.GetOneWayActionCallId, callback, state, parameters );
			asyncResult.Start( callMethod, callResult );
			return asyncResult;
		}

		private DependentCallResult EndJumpMoveAndFetchOneWay( JumpMoveAndFetchAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( OneWayEnumerator<T>.GetOneWayActionCallId );
			return new DependentCallResult( asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>() );
		}

		private JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetchTwoWays( JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state )
		{
			//called when MoveCount and FetchCount go on different direction
			//we do the move first, then fetch
			long moveCount = parameters.ExpectedMoveCount;
			int fetchCount = parameters.ExpectedFetchCount;

			Func<AsyncCallback, object, IAsyncResult> callMethod = ( cb, st ) =>
			{
				var fetchParameters = new JumpMoveAndFetchParameters( parameters.SourcePosition, moveCount, 0, parameters.ApproximateMove, parameters.Context );
				return this.BeginJumpMoveAndFetch( fetchParameters, cb, st );
			};

			Func<AsyncResult, IAsyncResult, DependentCallResult> callResult = ( par, iar ) =>
			{
				var moveResult = this.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)iar );
				if( this.m_disposed || moveResult == null )
					return new DependentCallResult( null );

				if( !moveResult.Result )
					return new DependentCallResult( new JumpMoveAndFetchResult<T>( (JumpMoveAndFetchAsyncResult)par, moveResult.ActualMoveCount, moveResult.FetchedItems,
						moveResult.Result, moveResult.EndPositionObject, moveResult.EndPositionOffset, moveResult.TotalCount ) );

				//the move succeeded and now we can fetch
				Func<AsyncCallback, object, IAsyncResult> callMethod2 = ( cb, st ) =>
				{
					var fetchParameters = new JumpMoveAndFetchParameters( moveResult.EndPositionObject, 0, fetchCount, parameters.ApproximateMove, parameters.Context );
					return this.BeginJumpMoveAndFetch( fetchParameters, cb, st );
				};

				Func<AsyncResult, IAsyncResult, DependentCallResult> callResult2 = ( p, ar ) =>
				{
					var fetchResult = this.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)ar );
					if( this.m_disposed || fetchResult == null )
						return new DependentCallResult( null );

					return new DependentCallResult( new JumpMoveAndFetchResult<T>( (JumpMoveAndFetchAsyncResult)p, moveResult.ActualMoveCount, fetchResult.FetchedItems,
						fetchResult.Result, fetchResult.EndPositionObject, fetchResult.EndPositionOffset, fetchResult.TotalCount ) );
				};

				return new DependentCallResult( null, callMethod2, callResult2 );
			};

			var asyncResult = new JumpMoveAndFetchAsyncResult( OneWayEnumerator<T>.GetTwoWayActionCallId, callback, state, parameters );
			asyncResult.Start( callMethod, callResult );
			return asyncResult;
		}

		private DependentCallResult EndJumpMoveAndFetchTwoWays( JumpMoveAndFetchAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( OneWayEnumerator<T>.GetTwoWayActionCallId );
			return new DependentCallResult( asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>() );
		}

		private JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetchTwoWaysReversed( JumpMoveAndFetchParameters parameters, AsyncCallback callback, object state )
		{
			//called when MoveCount and FetchCount go on different direction
			//we invert the move. before it was going one direction and now we are going in the opposite direction
			//we fetch in the opposite direction, then reverse the fetched items

			long moveCount = parameters.ExpectedMoveCount;
			int fetchCount = parameters.ExpectedFetchCount;
			SourcePosition sourcePosition = parameters.SourcePosition;
			bool failFromStart = false;
			SourcePosition endPosition = null;
			RelativeOffset endPositionOffset = null;

			if( Math.Abs( moveCount ) <= Math.Abs( fetchCount ) - 1 && sourcePosition.IsOutOfBound )
			{
				//move is shorter than fetch and the source position is out of bound.
				//move a single step, then fetch the moved items only
				var moveUnit = DataUtils.GetUnit( moveCount );
				fetchCount = ( Convert.ToInt32( Math.Max( 1, Math.Abs( moveCount ) ) ) ) * moveUnit;
				moveCount = moveUnit;
				failFromStart = true;
				endPosition = sourcePosition;
				endPositionOffset = new RelativeOffset( 0, sourcePosition.IsBeforeFirst ? ReferencePoint.BeforeFirst : ReferencePoint.AfterLast );
			}
			else
			{
				//move and fetch combined. the fetch goes in the reverse direction
				moveCount += fetchCount + DataUtils.GetUnit( moveCount );
				fetchCount = -fetchCount;
			}

			Func<AsyncCallback, object, IAsyncResult> callMethod = ( cb, st ) =>
			{
				var moveFetchParameters = new JumpMoveAndFetchParameters( sourcePosition, moveCount, fetchCount, parameters.ApproximateMove, parameters.Context );
				return this.BeginJumpMoveAndFetch( moveFetchParameters, cb, st );
			};

			Func<AsyncResult, IAsyncResult, DependentCallResult> callResult = ( par, iar ) =>
			{
				var moveFetchResult = this.EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)iar );
				if( this.m_disposed || moveFetchResult == null )
					return new DependentCallResult( null );

				bool endOfCollection = !failFromStart && moveFetchResult.Result;
				var actualMove = moveFetchResult.ActualMoveCount;
				var fetchedItems = moveFetchResult.FetchedItems;
				var totalCount = moveFetchResult.TotalCount;

				if( moveFetchResult.Result )
				{
					//where MoveAndFetchResult succeeded

					//reverse results
					var tempList = new List<T>( fetchedItems.Reverse() );
					fetchedItems = tempList;

					//update move
					if( actualMove.HasValue )
						actualMove = actualMove.Value + moveFetchResult.GetFetchDisplacement();

					if( !failFromStart )
					{
						//update position
						endPosition = moveFetchResult.EndPositionObject;
						endPositionOffset = moveFetchResult.EndPositionOffset;
						if( tempList.Count > 1 )
						{
							//offset movement
							endPosition = new ItemPosition( tempList.Last() );
							if( endPositionOffset != null )
							{
								long displacement = ( tempList.Count - 1 ) * -moveFetchResult.GetFetchUnit();
								if( endPositionOffset.ReferencePosition == ReferencePoint.BeforeFirst )
									endPositionOffset += displacement;
								else
									endPositionOffset -= displacement;
							}
						}
					}
				}
				else
				{
					//if ActualMoveCount has value then the move was done and we must adjust the move by the fetch displacement.
					if( actualMove.HasValue )
					{
						var start = moveFetchResult.SourcePosition as ItemPosition;
						if( actualMove.Value == 0 && start != null && fetchedItems != null && fetchedItems.Count > 0 && !object.Equals( start.Item, fetchedItems.First() ) )
						{
							actualMove = moveFetchResult.GetFetchUnit();
						}

						actualMove = actualMove.Value + moveFetchResult.GetFetchDisplacement();
					}

					//where MoveAndFetchResult failed
					if( moveFetchResult.ExpectedFetchCount > 0 )
					{
						endPosition = SourcePosition.AfterLast;
						endPositionOffset = new RelativeOffset( 0, ReferencePoint.AfterLast );
					}

					else
					{
						endPosition = SourcePosition.BeforeFirst;
						endPositionOffset = new RelativeOffset( 0, ReferencePoint.BeforeFirst );
					}

					fetchedItems = null;
				}

				return new DependentCallResult( new JumpMoveAndFetchResult<T>( (JumpMoveAndFetchAsyncResult)par, actualMove, fetchedItems, endOfCollection,
					endPosition, endPositionOffset, totalCount ) );
			};

			var asyncResult = new JumpMoveAndFetchAsyncResult( OneWayEnumerator<T>.GetTwoWayActionReversedCallId, callback, state, parameters );
			asyncResult.Start( callMethod, callResult );
			return asyncResult;
		}

		private DependentCallResult EndJumpMoveAndFetchTwoWaysReversed( JumpMoveAndFetchAsyncResult asyncResult )
		{
			asyncResult.ValidateCallEnd( OneWayEnumerator<T>.GetTwoWayActionReversedCallId );
			return new DependentCallResult( asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>() );
		}

		private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
		private static readonly Guid GetOneWayActionCallId = DataUtils.CreateCallId();
		private static readonly Guid GetTwoWayActionCallId = DataUtils.CreateCallId();
		private static readonly Guid GetTwoWayActionReversedCallId = DataUtils.CreateCallId();

		private bool m_disposed;
	}
}
