/*
 * Exposes a current Index and an ItemCount, each with a change event, and tests whether a path is
 * first at a level depth.
 */
using System;

namespace Xceed.Silverlight.Data
{
	internal interface IDataSourceEnumerator : IPendingRequests
	{
		long Index { get; }

		long ItemCount { get; }

		bool IsFirst( DataPath path, int levelDepth );

		event EventHandler<IndexChangedEventArgs> IndexChanged;
		event EventHandler ItemCountChanged;
	}
}
