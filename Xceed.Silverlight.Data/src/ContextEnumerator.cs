/*
 * Fills in a missing context on every count, group-count, statistics and jump-move-and-fetch
 * request before passing it on, using whatever context the helper returns at call time. While
 * alive, it also listens to the data source's change event. Each event first passes through the
 * child enumerator's TransformDataSourceChangedEventArgs with the current context. Each resulting
 * event then becomes the matching add, remove, replace, item-changed or reset notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Silverlight.Data
{
  internal sealed class ContextEnumerator<T> : AsyncParentEnumerator<T>
  {
    /// <summary>
    /// Optional; when null, no change events are received.
    /// </summary>
    private readonly INotifyDataSourceChanged m_dataSourceChanged;
    private readonly IContextHelper m_dataHelper;
    private bool m_disposed;

    internal ContextEnumerator( IAsyncEnumerator childEnumerator, INotifyDataSourceChanged dataSourceChanged, IContextHelper dataHelper )
      : base( childEnumerator )
    {
      // Required because every request and every change event asks the helper for the context.
      if( dataHelper == null )
        throw new ArgumentNullException( "dataHelper" );

      m_dataSourceChanged = dataSourceChanged;
      m_dataHelper = dataHelper;

      if( m_dataSourceChanged != null )
      {
        m_dataSourceChanged.DataSourceChanged += this.OnDataSourceChanged;
      }
    }

    public override IAsyncResult BeginCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      // A caller-supplied context is kept; only a null one is replaced, by building new parameters
      // rather than changing the given ones.
      if( parameters.Context == null )
      {
        parameters = new CountParameters( parameters.StartPosition, parameters.TargetGroup, this.GetCurrentContext() );
      }

      return base.BeginCount( parameters, userCallback, asyncState );
    }

    public override IAsyncResult BeginGroupCount( CountParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      if( parameters.Context == null )
      {
        parameters = new CountParameters( parameters.StartPosition, parameters.TargetGroup, this.GetCurrentContext() );
      }

      return base.BeginGroupCount( parameters, userCallback, asyncState );
    }

    public override JumpMoveAndFetchAsyncResult BeginJumpMoveAndFetch( JumpMoveAndFetchParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      if( parameters.Context == null )
      {
        parameters = parameters.CreateWithNewContext( this.GetCurrentContext() );
      }

      return base.BeginJumpMoveAndFetch( parameters, userCallback, asyncState );
    }

    public override IAsyncResult BeginGetStatValues( StatParameters parameters, AsyncCallback userCallback, object asyncState )
    {
      if( parameters.Context == null )
      {
        parameters = new StatParameters( parameters.StatFunctions, parameters.TargetPath, this.GetCurrentContext() );
      }

      return base.BeginGetStatValues( parameters, userCallback, asyncState );
    }

    protected override void Dispose( bool disposing )
    {
      m_disposed = true;

      // Unsubscribes only on explicit disposal; otherwise m_disposed still makes both handlers
      // ignore later events.
      if( disposing && m_dataSourceChanged != null )
      {
        m_dataSourceChanged.DataSourceChanged -= this.OnDataSourceChanged;
      }

      base.Dispose( disposing );
    }

    private DataSourceContext GetCurrentContext()
    {
      // Queried at each call, so requests and change events use the context current at that
      // moment.
      return m_dataHelper.GetContext();
    }

    private void OnDataChanged( DataSourceChangedEventArgs e )
    {
      if( m_disposed || e == null )
        return;

      switch( e.Action )
      {
        case DataSourceChangedAction.Add:
          // Cast<T> throws InvalidCastException during enumeration if an item is not a T.
          foreach( var item in e.NewItems.Cast<T>() )
          {
            this.RaiseDataAdd( item );
          }
          break;

        case DataSourceChangedAction.Remove:
          foreach( var item in e.OldItems.Cast<T>() )
          {
            this.RaiseDataRemoved( item, null, null );
          }
          break;

        case DataSourceChangedAction.Replace:
          // Old and new items are paired by index, so OldItems [a, b] and NewItems [x, y] raise a
          // replaced by x, then b replaced by y.
          if( e.NewItems.Count != e.OldItems.Count )
            throw new ArgumentException( "The new item count is different than the old item count.", "e" );

          for( int i = 0, c = e.NewItems.Count; i < c; i++ )
          {
            var oldItem = (T)e.OldItems[i];
            var newItem = (T)e.NewItems[i];

            this.RaiseDataReplaced( oldItem, newItem );
          }
          break;

        case DataSourceChangedAction.ItemChanged:
          foreach( var changedInfos in e.ItemsChanged )
          {
            ItemChangedInfo itemChangedInfo;

            if( changedInfos.ChangedProperties.Count == 0 )
            {
              itemChangedInfo = new ItemChangedInfo( changedInfos.Item );
            }
            else
            {
              var changedProperties = new List<string>();
              var originalValues = new Dictionary<string, object>();

              foreach( var changedInfo in changedInfos.ChangedProperties )
              {
                string propertyName = changedInfo.PropertyName;
                changedProperties.Add( propertyName );

                object originalValue = changedInfo.OldValue;
                // Properties with an unset old value are still listed as changed but get no
                // original value: A (old 1) and B (unset) give properties [A, B] and original
                // values {A: 1}.
                if( originalValue == PropertyChangedDescription.UnsetValue )
                  continue;

                // Dictionary.Add throws ArgumentException if one property name appears twice with
                // known old values.
                originalValues.Add( propertyName, originalValue );
              }

              // The original-values form is chosen only when at least one old value was known.
              itemChangedInfo = originalValues.Count > 0
                ? new ItemChangedInfo( changedInfos.Item, changedProperties, originalValues )
                : new ItemChangedInfo( changedInfos.Item, changedProperties );
            }

            this.RaiseDataItemChanged( itemChangedInfo );
          }
          break;

        case DataSourceChangedAction.Reset:
          this.RaiseDataReset();
          break;

        default:
          throw new DataInternalException();
      }
    }

    private void OnDataSourceChanged( object sender, DataSourceChangedEventArgs e )
    {
      if( !m_disposed )
      {
        // The child may yield several events or none for one source event, and each is handled in
        // order.
        foreach( var transformedEventArgs in this.ChildEnumerator.TransformDataSourceChangedEventArgs( this.GetCurrentContext(), e ) )
        {
          this.OnDataChanged( transformedEventArgs );
        }
      }
    }
  }
}
