/*
 * A non-generic asynchronous enumerator with Begin/End pairs for jump, move and fetch, item count,
 * group count and statistic values. IsFullySynchronized reports its synchronization state.
 */
using System;
using System.Collections.Generic;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Provides methods and properties used to asynchronously enumerate a data collection.
	/// </summary>
	internal interface IAsyncEnumerator : IDataEnumerator
	{
		bool IsFullySynchronized { get; }

		JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState );
		/// <summary>
		/// IAsyncEnumerator&lt;T&gt; adds an EndJumpMoveAndFetch overload that returns
		/// JumpMoveAndFetchResult&lt;T&gt;, so a generic implementer provides both overloads.
		/// </summary>
		JumpMoveAndFetchResult EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult );

		IAsyncResult BeginCount( CountParameters parameters, AsyncCallback userCallback, object asyncState );
		CountResult EndCount( IAsyncResult asyncResult );

		IAsyncResult BeginGroupCount( CountParameters parameters, AsyncCallback userCallback, object asyncState );
		GroupCountResult EndGroupCount( IAsyncResult asyncResult );

		IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback userCallback, object asyncState );
		StatResults EndGetStatValues( IAsyncResult asyncResult );
	}
}
