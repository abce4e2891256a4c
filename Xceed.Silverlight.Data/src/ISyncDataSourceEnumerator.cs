/*
 * Synchronous counterpart of IAsyncDataSourceEnumerator. MoveAndFetch returns a bool and reports
 * the move count, fetched paths, end offset and total count through out parameters.
 */
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	internal interface ISyncDataSourceEnumerator : IDataSourceEnumerator, ISyncEnumerator<DataPath>, IEnumerator<DataPath>
	{
		bool MoveAndFetch( bool approximateMove, long expectedMoveCount, int expectedFetchCount, out long? actualMoveCount, out ICollection<DataPath> fetchedItems, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount );
		GroupFetchResult FetchGroup( DataPath groupPath, GroupTarget groupTarget, int expectedFetchCount );
	}
}
