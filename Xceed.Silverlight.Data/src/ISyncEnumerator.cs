/*
 * A synchronous enumerator whose Count, GroupCount and GetStatValues return their results directly
 * rather than through Begin/End pairs.
 */
using System.Collections;
using System.Collections.Generic;
using Xceed.Silverlight.Data.Stats;

namespace Xceed.Silverlight.Data
{
	/// <summary>
	/// Provides methods and properties used to enumerate a data collection.
	/// </summary>
    internal interface ISyncEnumerator : IDataEnumerator
	{
		CountResult Count( CountParameters parameters );
		GroupCountResult GroupCount( CountParameters parameters );
		StatResults GetStatValues( StatParameters statParameter );

		/// <summary>
		/// Fetched items come as an untyped ICollection; ISyncEnumerator&lt;T&gt; adds an
		/// ICollection&lt;T&gt; overload, and actualMoveCount is nullable.
		/// </summary>
		bool JumpMoveAndFetch( JumpMoveAndFetchParameters parameters, out long? actualMoveCount, out ICollection fetchedItems, out SourcePosition endPosition, out RelativeOffset endPositionOffset, out EstimateInt64 totalCount );
    }
}
