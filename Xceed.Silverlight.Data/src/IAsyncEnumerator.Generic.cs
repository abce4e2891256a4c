using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Provides methods and properties used to asynchronously enumerate a data collection.
	/// </summary>
	internal interface IAsyncEnumerator<T> : IAsyncEnumerator
	{
		/// <summary>
		/// Hides the untyped EndJumpMoveAndFetch. Calls made through IAsyncEnumerator still get the
		/// untyped result.
		/// </summary>
		JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult );
	}
}
