/*
 * An asynchronous group enumerator that adds Begin/End pairs for a group's item count and for base
 * items. BeginGetBaseItems returns a plain IAsyncResult, yet EndGetBaseItems takes a
 * JumpMoveAndFetchAsyncResult.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal interface IGroupEnumerator : IAsyncEnumerator<DataPath>
	{
		IAsyncResult BeginGroupItemCount( DataSourceContext context, DataPath groupPath, AsyncCallback userCallback, object asyncState );
		EstimateInt64 EndGroupItemCount( IAsyncResult asyncResult );

		IAsyncResult BeginGetBaseItems( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState );
		JumpMoveAndFetchResult<DataPath> EndGetBaseItems( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult );
	}
}
