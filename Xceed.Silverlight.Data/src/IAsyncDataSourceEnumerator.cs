/*
 * Adds three Begin/End pairs to asynchronous data-path enumeration, index tracking and
 * pending-request reporting: move and fetch, fetch a group, and reset. Each End method takes the
 * result object returned by its Begin method.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
	internal interface IAsyncDataSourceEnumerator : IAsyncEnumerator<DataPath>, IDataSourceEnumerator, IPendingRequests
	{
		/// <summary>
		/// IMoveAndFetchAsyncResult exposes these same three values as properties.
		/// </summary>
		IMoveAndFetchAsyncResult BeginMoveAndFetch( bool approximateMove, long expectedMoveCount, int expectedFetchCount, AsyncCallback userCallback, object asyncState );
		MoveAndFetchResult<DataPath> EndMoveAndFetch( IMoveAndFetchAsyncResult moveAndFetchAsyncResult );

		IAsyncResult BeginFetchGroup( DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount, AsyncCallback userCallback, object asyncState );
		GroupFetchResult EndFetchGroup( IAsyncResult asyncResult );

		IAsyncResult BeginReset( AsyncCallback userCallback, object asyncState );
		ResetResult EndReset( IAsyncResult resetAsyncResult );
	}
}
