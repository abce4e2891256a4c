/*
 * A source handler for queryable sources that reports how its item count was obtained and fetches
 * that count through a Begin/End pair.
 */
using System;
using System.Linq;

namespace Xceed.Silverlight.Data
{
	internal interface IAsyncHandler : ISourceHandler
	{
		IQueryable QueryableSource
		{
			get;
		}

		ValueSource ItemCountSource
		{
			get;
		}

		bool IsFullySynchronized
		{
			get;
		}

		IAsyncResult BeginGetItemCount( AsyncCallback userCallback, object asyncState );
		GetCountResult EndGetItemCount( IAsyncResult getCountAsyncResult );
	}
}
