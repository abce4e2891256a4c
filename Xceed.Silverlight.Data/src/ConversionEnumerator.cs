/*
 * Adapts a child asynchronous enumerator that yields TSource items into one that yields TResult
 * items, using two conversions that subclasses supply. A jump-move-fetch request goes down with
 * its starting item position converted back to the child's type, and the child call runs inside
 * this class's own async result. On completion, the fetched items and end position are converted
 * forward. Change notifications produced by the base class are rebuilt with converted items, and
 * after disposal completed jump calls return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Services.Client;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Threading;
using Xceed.Silverlight.Data.Services;


namespace Xceed.Silverlight.Data
{
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DebuggerDisplay( "{GetType().Name}" )]
  internal abstract class ConversionEnumerator<TSource, TResult> : AsyncParentEnumerator<TResult>
  {
    /// <summary>
    /// Shared call id that ties each async result created in BeginJumpMoveAndFetch to the
    /// validation in EndJumpMoveAndFetch.
    /// </summary>
    private static Guid JumpMoveAndFetchCallId = DataUtils.CreateCallId();
    /// <summary>
    /// Set by Dispose and checked in EndJumpMoveAndFetch.
    /// </summary>
    private bool m_disposed;

    /// <summary>
    /// Maps a child item to the exposed type; used for fetched items, end positions and change
    /// notification items.
    /// </summary>
    protected abstract TResult Convert(
      DataSourceContext context,
      TSource value );

    /// <summary>
    /// Inverse of Convert, used here only to map an incoming item position down to the child.
    /// </summary>
    protected abstract TSource ConvertBack(
      DataSourceContext context,
      TResult value );

    protected ConversionEnumerator( IAsyncEnumerator childEnumerator )
      : base( childEnumerator )
    {
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch(
      JumpMoveAndFetchParameters parameters,
      AsyncCallback userCallback, object asyncState )
    {
      JumpMoveAndFetchAsyncResult asyncResult = new JumpMoveAndFetchAsyncResult(
        JumpMoveAndFetchCallId, userCallback,
        asyncState, parameters );

      // The position is converted before the call starts so the child receives a TSource item;
      // non-item positions pass through unchanged.
      var newParameters = parameters.CreateWithNewSourcePosition(
        this.ConvertSourcePosition( parameters.Context,
        parameters.SourcePosition, parameters.ExpectedMoveCount,
        parameters.ExpectedFetchCount ) );

      // Captured in a local so both lambdas work on the same child instance read here.
      var childEnumerator = this.ChildEnumerator;
      asyncResult.Start( ( cb, st ) =>
      {
        return childEnumerator.
          BeginJumpMoveAndFetch( newParameters, cb, st );

      }, ( par, iar ) =>
      {
        // The child's raw result becomes the call result that EndJumpMoveAndFetch later reads with
        // GetCallResult.
        return new DependentCallResult( childEnumerator
          .EndJumpMoveAndFetch( (JumpMoveAndFetchAsyncResult)iar ) );
      } );
      return asyncResult;
    }

    public override JumpMoveAndFetchResult<TResult> EndJumpMoveAndFetch( JumpMoveAndFetchAsyncResult asyncResult )
    {
      // Checks, through the shared call id, that the result came from this class's
      // BeginJumpMoveAndFetch.
      asyncResult.ValidateCallEnd( JumpMoveAndFetchCallId );

      JumpMoveAndFetchResult childResult = asyncResult
        .GetCallResult<JumpMoveAndFetchResult>();
      // A disposed enumerator or a null child result yields null rather than a converted result.
      if( ( m_disposed ) || ( childResult == null ) )
        return null;

      return this.ConvertJumpResult( asyncResult, childResult );
    }

    protected virtual JumpMoveAndFetchResult<TResult> ConvertJumpResult(
      JumpMoveAndFetchAsyncResult asyncResult,
      JumpMoveAndFetchResult childResult )
    {
      DataSourceContext context = asyncResult.Context;

      SourcePosition endPosition = childResult.EndPositionObject;
      // Only item positions carry an item to convert; move count, result, offset and total count
      // are copied as they are.
      ItemPosition endItemPosition = endPosition as ItemPosition;
      if( endItemPosition != null )
      {
        var item = (TSource)endItemPosition.Item;
        endPosition = new ItemPosition( this.Convert( context, item ) );
      }
      return new JumpMoveAndFetchResult<TResult>(
        asyncResult,
        childResult.ActualMoveCount,
        this.ConvertList( context, childResult.FetchedObjects ),
        childResult.Result,
        endPosition,
        childResult.EndPositionOffset,
        childResult.TotalCount );
    }

    /// <summary>
    /// The expected counts are not used here, but overrides receive them along with the position.
    /// </summary>
    protected virtual SourcePosition ConvertSourcePosition(
      DataSourceContext context, SourcePosition sourcePosition,
      long expectedMoveCount, int expectedFetchCount )
    {
      ItemPosition endItemPosition = sourcePosition as ItemPosition;
      if( endItemPosition != null )
      {
        var item = (TResult)endItemPosition.Item;
        sourcePosition = new ItemPosition( this.ConvertBack( context, item ) );
      }

      return sourcePosition;
    }

    protected ICollection<TResult> ConvertList(
      DataSourceContext context, IEnumerable dataList )
    {
      // Null input gives null output.
      if( dataList == null )
        return null;

      // Every element is cast to TSource, so any element of another type makes the cast throw;
      // ToList runs the conversion once, keeping order, so three source items give a list of three
      // converted items.
      return dataList.Cast<TSource>().Select( p => this.
        Convert( context, p ) ).ToList();
    }

    protected override IEnumerable<DataSourceChangedEventArgs>
      TransformDataSourceChangedEventArgs( DataSourceContext context,
      DataSourceChangedEventArgs e )
    {
      var baseEventArgs = base.TransformDataSourceChangedEventArgs( context,
        e );

      List<DataSourceChangedEventArgs> eventArgs = new
        List<DataSourceChangedEventArgs>();
      // Each base event produces exactly one event of the same action, with its items converted.
      foreach( DataSourceChangedEventArgs baseEventArg in baseEventArgs )
      {
        if( baseEventArg.Action == DataSourceChangedAction.Add )
        {
          eventArgs.Add( new DataSourceChangedEventArgs(
            DataSourceChangedAction.Add,
            this.ConvertList( context, baseEventArg.NewItems ).Cast<object>(),
            null ) );
        }
        else if( baseEventArg.Action == DataSourceChangedAction.Remove )
        {
          eventArgs.Add( new DataSourceChangedEventArgs(
            DataSourceChangedAction.Remove, null,
            this.ConvertList( context, baseEventArg.OldItems ).Cast<object>() ) );
        }
        else if( baseEventArg.Action == DataSourceChangedAction.Replace )
        {
          eventArgs.Add( new DataSourceChangedEventArgs(
            DataSourceChangedAction.Replace,
            this.ConvertList( context, baseEventArg.NewItems ).Cast<object>(),
            this.ConvertList( context, baseEventArg.OldItems ).Cast<object>() ) );
        }
        else if( baseEventArg.Action == DataSourceChangedAction.Reset )
        {
          // Reset is forwarded unchanged.
          eventArgs.Add( baseEventArg );
        }
        else if( baseEventArg.Action == DataSourceChangedAction.ItemChanged )
        {
          // Each changed-item entry is recreated around its converted item.
          eventArgs.Add( new DataSourceChangedEventArgs(
            baseEventArg.ItemsChanged.Select( itemChanged =>
              itemChanged.CreateWithNewItem( this.Convert( context,
                (TSource)itemChanged.Item ) ) ).ToList() ) );
        }
        else
        {
          // Any other action is rejected.
          throw new NotSupportedException();
        }
      }
      return eventArgs;
    }

    protected override void Dispose( bool disposing )
    {
      // Set before base disposal so that jump calls finishing afterward return null.
      m_disposed = true;
      base.Dispose( disposing );
    }

  }
}
