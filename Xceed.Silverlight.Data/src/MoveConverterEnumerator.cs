/*
 * Routes each JumpMoveAndFetch either through the inherited paging path or directly to the child
 * enumerator, as chosen by the subclass's ConvertMoveForRequest. Both routes are wrapped in one
 * result stamped with this class's call id, so EndJumpMoveAndFetch unwraps them the same way.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal abstract class MoveConverterEnumerator<T> : FetchPagingEnumerator<T>
	{
		private static readonly Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();

		/// <summary>
		/// Returning true sends the request through the inherited paging path; false forwards it
		/// unchanged to the child.
		/// </summary>
		protected abstract bool ConvertMoveForRequest( JumpMoveAndFetchParameters parameters );

		internal MoveConverterEnumerator( IAsyncEnumerator childEnumerator )
			: base( childEnumerator )
		{ }

		public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters,
			AsyncCallback userCallback, object asyncState )
		{
			JumpMoveAndFetchAsyncResult result;

			result = new JumpMoveAndFetchAsyncResult( JumpMoveAndFetchCallId, userCallback, asyncState, parameters );

			if( this.ConvertMoveForRequest( parameters ) )
			{
				result.Start(
					( cb, st ) => this.BaseBeginJumpMoveAndFetch( parameters, cb, st ),
					( par, iar ) => new DependentCallResult( this.BaseEndJumpMoveAndFetch( iar ) ) );
			}
			else
			{
				result.Start(
					( cb, st ) => base.ChildEnumeratorTyped.BeginJumpMoveAndFetch( parameters, cb, st ),
					( par, iar ) => new DependentCallResult( base.ChildEnumeratorTyped.EndJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )iar ) ) );
			}

			return result;
		}

		public override JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
		{
			// Only results started by BeginJumpMoveAndFetch here carry this call id.
			asyncResult.ValidateCallEnd( JumpMoveAndFetchCallId );

			return asyncResult.GetCallResult<JumpMoveAndFetchResult<T>>();
		}

		private JumpMoveAndFetchAsyncResult BaseBeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
		{
			return base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
		}

		private JumpMoveAndFetchResult<T> BaseEndJumpMoveAndFetch( IAsyncResult asyncResult )
		{
			return base.EndJumpMoveAndFetch( ( JumpMoveAndFetchAsyncResult )asyncResult );
		}
	}
}
