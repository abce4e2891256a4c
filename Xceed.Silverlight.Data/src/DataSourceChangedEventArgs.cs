using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.Silverlight.Data
{
  /// <summary>
  /// Provides data for the DataSourceChanged event.
  /// </summary>
  public class DataSourceChangedEventArgs : EventArgs
  {
    private ReadOnlyCollection<object> m_newItems;
    private ReadOnlyCollection<object> m_oldItems;
    private ReadOnlyCollection<ItemChangedDescription> m_itemsChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataSourceChangedEventArgs"/> class.
    /// </summary>
    /// <param name="action">The action that triggered the event.</param>
    /// <remarks>The Reset action must be specified.</remarks>
    public DataSourceChangedEventArgs(DataSourceChangedAction action)
    {
      // Reset carries no items, so this constructor accepts only Reset.
      if (action != DataSourceChangedAction.Reset)
      {
        throw new ArgumentException("Only the Reset action is supported by this constructor.", "action");
      }

      Initialize(action, null, null, null);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataSourceChangedEventArgs"/> class.
    /// </summary>
    /// <param name="action">The action that triggered the event.</param>
    /// <param name="newItems">The new items.</param>
    /// <param name="oldItems">The old items.</param>
    /// <remarks>The Add, Remove or Replace action must be specified.
    /// Depending on the action, items can be specified.</remarks>
    public DataSourceChangedEventArgs(DataSourceChangedAction action, IEnumerable<object> newItems, IEnumerable<object> oldItems)
    {
      // Add needs newItems, Remove needs oldItems, and Replace needs both. Other actions, such as
      // Reset or ItemChanged, pass with any arguments, and null lists become empty lists.
      if (action == DataSourceChangedAction.Add && newItems == null)
      {
        throw new ArgumentException("newItems must be specified when the Add action is specified.", "newItems");
      }
      if (action == DataSourceChangedAction.Remove && oldItems == null)
      {
        throw new ArgumentException("oldItems must be specified when the Remove action is specified.", "oldItems");
      }
      if (action == DataSourceChangedAction.Replace)
      {
        if (newItems == null)
        {
          throw new ArgumentException("newItems must be specified when the Replace action is specified.", "newItems");
        }
        if (oldItems == null)
        {
          throw new ArgumentException("oldItems must be specified when the Replace action is specified.", "oldItems");
        }
      }

      Initialize(action, newItems, oldItems, null);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataSourceChangedEventArgs"/> class.
    /// </summary>
    /// <param name="itemsChanged">The items that have changed.</param>
    public DataSourceChangedEventArgs(IEnumerable<ItemChangedDescription> itemsChanged)
    {
      if (itemsChanged == null)
        throw new ArgumentNullException("itemsChanged");

      Initialize(DataSourceChangedAction.ItemChanged, null, null, itemsChanged);
    }

    /// <summary>
    /// Gets the action that triggered the event.
    /// </summary>
    /// <value>A <see cref="DataSourceChangedAction"/> value that indicates the action that triggered the event.</value>
    public DataSourceChangedAction Action
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the new items involved in the change.
    /// </summary>
    /// <value>The new items involved in the change.</value>
    public IList<object> NewItems
    {
      get
      {
        return m_newItems;
      }
    }

    private void SetNewItems(IEnumerable<object> items)
    {
      // The items are copied into a new list, so later changes to the caller's sequence do not
      // show. The properties never return null.
      List<object> list = (items != null) ?
        new List<object>(items) :
        new List<object>(0);

      m_newItems = new ReadOnlyCollection<object>(list);
    }

    /// <summary>
    /// Gets the old items involved in the change.
    /// </summary>
    /// <value>The old items involved in the change.</value>
    public IList<object> OldItems
    {
      get
      {
        return m_oldItems;
      }
    }

    private void SetOldItems(IEnumerable<object> items)
    {
      List<object> list = (items != null) ?
        new List<object>(items) :
        new List<object>(0);

      m_oldItems = new ReadOnlyCollection<object>(list);
    }

    /// <summary>
    /// Gets the items that have changed.
    /// </summary>
    /// <value>The items that have changed.</value>
    public IList<ItemChangedDescription> ItemsChanged
    {
      get
      {
        return m_itemsChanged;
      }
    }

    private void SetItemsChanged(IEnumerable<ItemChangedDescription> items)
    {
      List<ItemChangedDescription> list = (items != null) ?
        new List<ItemChangedDescription>(items) :
        new List<ItemChangedDescription>(0);

      m_itemsChanged = new ReadOnlyCollection<ItemChangedDescription>(list);
    }

    private void Initialize(DataSourceChangedAction action, IEnumerable<object> newItems, IEnumerable<object> oldItems,
      IEnumerable<ItemChangedDescription> itemsChanged)
    {
      this.Action = action;
      this.SetNewItems(newItems);
      this.SetOldItems(oldItems);
      this.SetItemsChanged(itemsChanged);
    }
  }
}
