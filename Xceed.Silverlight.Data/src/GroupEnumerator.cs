using System;
using System.Collections.Generic;

namespace Xceed.Silverlight.Data
{
  internal class GroupEnumerator : AsyncParentEnumerator<DataPath>
  {
    #region constructors

    /// <summary>
    /// Builds a grouping pipeline as three enumerators chained over the child: a
    /// GroupLevelEnumerator wraps the child, a GroupMoveEnumerator wraps that, and a
    /// GroupContextEnumerator on top becomes this enumerator's own child. The private properties
    /// walk back down the chain with casts, so those casts rely on the chain being built exactly as
    /// it is in the constructor. CachedPathProvider reads and writes straight through to the level
    /// enumerator. GroupMoveEnumerator forwards its IGroupEnumerator calls to the level enumerator.
    /// </summary>
    internal GroupEnumerator( IAsyncEnumerator<DataPath> childEnumerator, IContextualGroupDataHelper groupHelper ) :
      base( null )
    {
      // The same group helper is given to both the level enumerator and the context enumerator.
      var levelEnumerator = new GroupLevelEnumerator( childEnumerator, groupHelper );

      var moveEnumerator = new GroupMoveEnumerator( levelEnumerator );

      var contextEnumerator = new GroupContextEnumerator( moveEnumerator, groupHelper );

      base.ChildEnumerator = contextEnumerator;
    }

    #endregion

    #region IGroupEnumerator Members

    internal Func<DataSourceContext, DataPath, DataPath> CachedPathProvider
    {
      get
      {
        return this.LevelEnumerator.CachedPathProvider;
      }
      set
      {
        this.LevelEnumerator.CachedPathProvider = value;
      }
    }

    #endregion

    #region private properties

    private GroupContextEnumerator ContextEnumerator
    {
      get
      {
        return (GroupContextEnumerator)this.ChildEnumeratorTyped;
      }
    }

    private GroupMoveEnumerator MoveEnumerator
    {
      get
      {
        return (GroupMoveEnumerator)this.ContextEnumerator.ChildEnumeratorTyped;
      }
    }

    private GroupLevelEnumerator LevelEnumerator
    {
      get
      {
        return (GroupLevelEnumerator)this.MoveEnumerator.ChildEnumerator;
      }
    }

    #endregion

    #region private classes

    private class GroupMoveEnumerator : MoveConverterEnumerator<DataPath>, IGroupEnumerator
    {
      internal GroupMoveEnumerator( GroupLevelEnumerator childEnumerator ) :
        base( childEnumerator )
      {

      }
      #region private properties

      private GroupLevelEnumerator GroupLevelEnumerator
      {
        get
        {
          return (GroupLevelEnumerator)this.ChildEnumerator;
        }
      }

      #endregion

      #region protected methods

      protected override bool ConvertMoveForRequest( JumpMoveAndFetchParameters parameters )
      {
        // A move is converted only when it is non-zero and exact and the level enumerator reports
        // items to add or remove for the group context. Because of short-circuiting,
        // AddOrRemoveItems is not called for a zero move or an approximate move, so an approximate
        // move of 5, for example, returns false.
        return ( parameters.ExpectedMoveCount != 0 && !parameters.ApproximateMove && GroupLevelEnumerator.AddOrRemoveItems( parameters.Context.GroupContext ) );
      }

      #endregion

      #region IGroupEnumerator Members

      public IAsyncResult BeginGroupItemCount( DataSourceContext context, DataPath groupPath, AsyncCallback userCallback, object asyncState )
      {
        return GroupLevelEnumerator.BeginGroupItemCount( context, groupPath, userCallback, asyncState );
      }

      public EstimateInt64 EndGroupItemCount( IAsyncResult asyncResult )
      {
        return GroupLevelEnumerator.EndGroupItemCount( asyncResult );
      }

      public IAsyncResult BeginGetBaseItems( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
      {
        return GroupLevelEnumerator.BeginGetBaseItems( parameters, userCallback, asyncState );
      }

      public JumpMoveAndFetchResult<DataPath> EndGetBaseItems( JumpMoveAndFetchAsyncResult jumpMoveAndFetchAsyncResult )
      {
        return GroupLevelEnumerator.EndGetBaseItems( jumpMoveAndFetchAsyncResult );
      }

      #endregion
    }

    #endregion

    readonly static Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
  }
}
