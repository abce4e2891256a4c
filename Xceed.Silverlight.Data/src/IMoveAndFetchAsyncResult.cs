using System;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Represents the result of an asynchronous operation of the DataSourceEnumerator.
	/// </summary>
	internal interface IMoveAndFetchAsyncResult : IAsyncResult
	{
		/// <summary>
		/// These match the BeginMoveAndFetch parameters: a long move count and an int fetch count.
		/// </summary>
		bool ApproximateMove { get; }
		long ExpectedMoveCount { get; }
		int ExpectedFetchCount { get; }
	}
}
