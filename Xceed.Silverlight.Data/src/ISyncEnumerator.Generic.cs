using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Provides methods and properties used to enumerate the a data source.
	/// Note that this type of enumerator should not support grouping operations.
	/// </summary>
	internal interface ISyncEnumerator<T> : ISyncEnumerator
	{
		/// <summary>
		/// Overloads rather than hides the base JumpMoveAndFetch. The out parameter types differ,
		/// so both stay callable.
		/// </summary>
		bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection<T> fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount );
		// Same as JumpMoveAndFetchResult<T> but with an out parameter of type ICollection<T>
	}
}
