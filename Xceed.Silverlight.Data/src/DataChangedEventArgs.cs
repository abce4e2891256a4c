using System;
using System.Collections.Generic;
namespace Xceed.Silverlight.Data {
  ///<summary>
    ///Provides data for some DataSet events.
    ///</summary>
    ///<remarks>
    ///Specific valid combinations of the various properties will depend on
    ///the type of event.
    ///</remarks>
    internal class DataChangedEventArgs : EventArgs {
    
    internal DataChangedEventArgs() :  base() {
    }
    
    ///<summary>
    ///Gets the type of action that occurred.
    ///</summary>
    public DataChangedAction Action {
        get;
        private set;
    }
    
    ///<summary>
    ///Gets the new item involved in the event.
    ///</summary>
    public object NewItem {
        get;
        private set;
    }
    
    ///<summary>
    ///Gets the old item involved in the event.
    ///</summary>
    public object OldItem {
        get;
        private set;
    }

    public SourcePosition RemovePosition {
        get;
        private set;
    }
    
    public SourcePosition NewCurrentPosition {
        get;
        private set;
    }
    
    ///<summary>
    ///Gets the range of items that were added to the DataSet.
    ///</summary>
    public IEnumerable<Tuple<object, object>> LoadedItems {
        get;
        private set;
    }
    
    ///<summary>
    ///Gets whether the items in LoadedItems should be used to update the existing
    ///items in the DataSet that have the same primary keys.
    ///</summary>
    public bool UpdateItems {
        get;
        private set;
    }

    public ItemChangedInfo ItemChangedInfo {
        get;
        private set;
    }
    
    public StatParameters StatParameters {
        get;
        private set;
    }
    
    ///<summary>
    ///Creates a new Reset analog of the DataChangedEventArgs class.
    ///</summary>
    ///<param name="action">The specific reset action that occurred.</param>
    internal DataChangedEventArgs(DataChangedAction action) :  base() {
        if (action != DataChangedAction.Reset) {
            throw new ArgumentException("Only the Reset action is supported by this constructor.", "action");
        }
        {
            this.Action = action;
        }
    }
    
    ///<summary>
    ///Creates a new Add analog of the DataChangedEventArgs class.
    ///</summary>
    ///<param name="action">The specific add action that occurred.</param>
    ///<param name="item">The new item affected by the event.</param>
    internal DataChangedEventArgs(DataChangedAction action, object item) :  base() {
        if (action != DataChangedAction.Add) {
            throw new ArgumentException("Only the Add action is supported by this constructor.", "action");
        }
        {
            this.Action = action;
            this.NewItem = item;
            this.OldItem = null;
        }
    }
    
    ///<summary>
    ///Creates a new Remove analog of the DataChangedEventArgs class
    ///</summary>
    internal DataChangedEventArgs(DataChangedAction action, object item, SourcePosition removePosition, SourcePosition newCurrentPosition) :  base() {
        if (action != DataChangedAction.Remove) {
            throw new ArgumentException("Only the Remove action is supported by this constructor.", "action");
        }
        {
            this.Action = action;
            this.NewItem = null;
            this.OldItem = item;
            this.RemovePosition = removePosition;
            this.NewCurrentPosition = newCurrentPosition;
        }
    }
    
    ///<summary>
    ///Creates a new Replace analog of the DataChangedEventArgs class
    ///</summary>
    internal DataChangedEventArgs(DataChangedAction action, object newItem, object oldItem) :  base() {
        if (action != DataChangedAction.Replace) {
            throw new ArgumentException("Only the Replace action is supported by this constructor.", "action");
        }
        {
            this.Action = action;
            this.NewItem = newItem;
            this.OldItem = oldItem;
        }
    }
    
    /// <summary>
    /// loadedItems is stored as given, not copied, so changing the list afterwards changes what
    /// handlers see.
    /// </summary>
    public DataChangedEventArgs(DataChangedAction action, IList<Tuple<object, object>> loadedItems, bool updateItems) :  base() {
        if (action != DataChangedAction.ItemsLoaded) {
            throw new ArgumentException("Only the ItemsLoaded action is supported by this constructor.", "action");
        }
        {
            this.Action = action;
            this.LoadedItems = loadedItems;
            this.UpdateItems = updateItems;
        }
    }
    
    /// <summary>
    /// For StatLoaded, NewItem and OldItem carry the new and old StatResults rather than data
    /// items. Both results are required.
    /// </summary>
    internal DataChangedEventArgs(DataChangedAction action, StatParameters statParameters, StatResults newStatResult, StatResults oldStatResult) :  base() {
        if (action != DataChangedAction.StatLoaded) {
            throw new ArgumentException("Only the StatLoaded action is supported by this constructor.", "action");
        }
        if (newStatResult == null) {
            throw new ArgumentNullException("newStatResult");
        }
        if (oldStatResult == null) {
            throw new ArgumentNullException("oldStatResult");
        }
        {
            this.Action = action;
            this.StatParameters = statParameters;
            this.NewItem = newStatResult;
            this.OldItem = oldStatResult;
        }
    }
    
    /// <summary>
    /// Action is set to ItemChanged without being passed in, and the change info is required.
    /// </summary>
    public DataChangedEventArgs(ItemChangedInfo itemChangedInfo) :  base() {
        if (itemChangedInfo == null) {
            throw new ArgumentNullException("itemChangedInfo");
        }
        {
            this.Action = DataChangedAction.ItemChanged;
            this.ItemChangedInfo = itemChangedInfo;
        }
    }
    
    /// <summary>
    /// General constructor: it does not check the action against the arguments, so the caller must
    /// pass a consistent set.
    /// </summary>
    internal DataChangedEventArgs(DataChangedAction action, object newItem, object oldItem, SourcePosition removePosition, SourcePosition newCurrentPosition, ItemChangedInfo itemChangedInfo) :  base() {
        this.Action = action;
        this.NewItem = newItem;
        this.OldItem = oldItem;
        this.RemovePosition = removePosition;
        this.NewCurrentPosition = newCurrentPosition;
        this.ItemChangedInfo = itemChangedInfo;
    }
  }
}
