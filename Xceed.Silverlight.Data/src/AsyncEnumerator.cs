using System;
using System.Collections.Generic;
using Xceed.Utils.Validation;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Base class for asynchronous data sources. It provides basic functionalities to raise the DataChanged event automatically,
  /// check for asynchronous method arguments and calls as well as helper methods to execute derived
  /// objects using a decorator model and automatically report their synchronization status.
  /// </summary>
  abstract class AsyncEnumerator<T> : DataEnumeratorBase, IAsyncEnumerator<T>
  {
    /// <summary>
    /// Gets whether every data needed by the enumerator is cached locally 
    /// or needs a network call to get data updates.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This value can change each time any of the asynchronous operations are called since
    /// any of them can potentially trigger a cache update. A false value during an async call
    /// can trigger a network call. During a sync data navigation, any call will generate
    /// lacking data. Hence, a false value must result in an error handling planing which is out
    /// of the scope of the data enumerator.
    /// </para>
    /// <para>
    /// The value is informative in nature, is one of the following:
    /// </para>
    /// <list type="bullet">
    /// <item>
    /// <term>True</term>
    /// <description>the fact that all data is available at the time of invocation, 
    /// doesn’t mean the next cache update will be able to ensure fully synchronized data.</description>
    /// </item>
    /// <item>
    /// <term>False</term>
    /// <description>Any data requested at the time of invocation was not fully available
    /// and could involve a lack of data during navigation (represented by data empty tokens).</description>
    /// </item>
    /// </list>
    /// </remarks>
    public abstract bool IsFullySynchronized { get; }

    /// <summary>
    /// Each Begin must be paired with its own End using the returned reference; End methods
    /// validate that pairing.
    /// </summary>
    public abstract IAsyncResult BeginCount( CountParameters parameters, AsyncCallback userCallback, object asyncState );

    public abstract CountResult EndCount( IAsyncResult asyncResult );

    public abstract IAsyncResult BeginGroupCount( CountParameters parameters, AsyncCallback userCallback, object asyncState );

    public abstract GroupCountResult EndGroupCount( IAsyncResult asyncResult );

    public abstract IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback userCallback, object asyncState );

    public abstract StatResults EndGetStatValues( IAsyncResult asyncResult );

    /// <summary>
    /// Move and fetch use a typed async result so the parameters travel with the call.
    /// </summary>
    public abstract JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState );

    public abstract JumpMoveAndFetchResult<T> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult );

    /// <summary>
    /// Explicit implementation forwards the non-generic interface to the typed End, so both return
    /// the same result.
    /// </summary>
    JumpMoveAndFetchResult IAsyncEnumerator.EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
    {
      return this.EndJumpMoveAndFetch( jumpMoveAndFetchAsyncResult );
    }
  }
}
