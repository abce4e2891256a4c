/*
 * Turns mouse, keyboard, navigation and code-behind actions on list box containers into an ordered
 * list of selection ranges kept on the owning list box. Each internal helper opens a deferral
 * scope and picks a handler by selection mode and action. The mode-specific handlers then edit the
 * range list through a few shared steps: clearing it, selecting one item, toggling one item and
 * adding a range that starts at an anchor. Two pieces of state carry over between calls. The start
 * anchor feeds Shift range selection, and a pending mouse-up target lets a press on an
 * already-selected item wait for the release before anything changes. Changes are reported through
 * the UpdateSelectionProperties and SelectionChanged events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Silverlight.Data;

namespace Xceed.Silverlight.ListBox
{
  internal class SelectionManager
  {
    /// <summary>
    /// Every selection operation reads and writes this list box's SelectedRanges, data source
    /// wrapper or panel, so a null list box is rejected at once.
    /// </summary>
    internal SelectionManager( Xceed.Silverlight.ListBox.ListBox listBox )
    {
      if( listBox == null )
      {
        throw new ArgumentNullException( "listBox" );
      }

      m_listBox = listBox;
    }

    /// <summary>
    /// Switching to a different mode clears the whole selection and raises both events if any range
    /// existed. Assigning the current mode again leaves the selection untouched.
    /// </summary>
    internal SelectionMode SelectionMode
    {
      get
      {
        return m_selectionMode;
      }

      set
      {
        if( m_selectionMode != value )
        {
          m_selectionMode = value;
          this.OnSelectionModeChanged();
        }
      }
    }

    private void OnSelectionModeChanged()
    {
      using( this.DeferNotifySelectionChanged() )
      {
        this.UnselectAll( true );
      }
    }

    /// <summary>
    /// True while at least one scope from DeferNotifySelectionChanged is open. Scopes nest as a
    /// counter, so the flag drops only when the outermost scope is disposed.
    /// </summary>
    internal bool IsUpdatingSelection
    {
      get
      {
        return ( m_isUpdatingSelection > 0 );
      }
    }

    /// <summary>
    /// The returned object only raises and later lowers the counter behind IsUpdatingSelection.
    /// Disposing it raises nothing, so events fired inside the scope still go out immediately.
    /// </summary>
    private IDisposable DeferNotifySelectionChanged()
    {
      return new DeferNotifySelectionChangedDisposable( this );
    }

    /// <summary>
    /// Anchor for Shift range selection. Its path is one end of the range, and its type decides
    /// whether that range selects or unselects.
    /// </summary>
    private AnchorPath StartAnchor
    {
      get
      {
        return m_startAnchor;
      }
    }

    /// <summary>
    /// Container whose press was postponed to the matching mouse up. Every action other than
    /// MouseUp clears it before being handled.
    /// </summary>
    private SelectionFlag UpdateSelectionOnNextMouseUp
    {
      get
      {
        return m_mouseUpSelection;
      }
    }

    private DataSourceWrapper DataSource
    {
      get
      {
        return m_listBox.DataSourceWrapper;
      }
    }

    private IDataSourceWrapperHelper DataHelper
    {
      get
      {
        return this.DataSource.DataHelper;
      }
    }

    internal event EventHandler SelectionChanged;

    private void RaiseSelectionChanged()
    {
      if( this.SelectionChanged != null )
      {
        this.SelectionChanged( this, EventArgs.Empty );
      }
    }

    internal event EventHandler UpdateSelectionProperties;

    private void RaiseUpdateSelectionProperties()
    {
      if( this.UpdateSelectionProperties != null )
      {
        this.UpdateSelectionProperties( this, EventArgs.Empty );
      }
    }

    /// <summary>
    /// Replaces the selection with the item at dataPath, whatever the mode. When container is null,
    /// only the range is added and no container flag is set.
    /// </summary>
    internal void UpdateSingleSelectionHelper( ListBoxContainer container, DataPath dataPath )
    {
      using( this.DeferNotifySelectionChanged() )
      {
        this.SelectJustThisItem( container, dataPath );
      }
    }

    /// <summary>
    /// An unknown mode throws ListBoxInternalException. The using block still closes the deferral
    /// scope.
    /// </summary>
    internal void UpdateSelectionHelper( ListBoxContainer container, SelectionAction action )
    {
      using( this.DeferNotifySelectionChanged() )
      {
        switch( this.SelectionMode )
        {
          case SelectionMode.Extended:
            this.UpdateExtendedSelection( container, action );
            break;

          case SelectionMode.Multiple:
            this.UpdateMultipleSelection( container, action );
            break;

          case SelectionMode.Single:
            this.UpdateSingleSelection( container, action );
            break;

          default:
            throw new ListBoxInternalException( "Unknown SelectionMode" );
        }
      }
    }

    /// <summary>
    /// Single mode ignores select-all entirely.
    /// </summary>
    internal void SelectAllHelper()
    {
      using( this.DeferNotifySelectionChanged() )
      {
        if( this.SelectionMode == SelectionMode.Single )
        {
          return;
        }

        SelectionRange all = SelectionRange.All;

        IList<SelectionRange> selectionRanges = m_listBox.SelectedRanges;

        // If the last range is 'All', do nothing.
        for( int index = selectionRanges.Count - 1; index >= 0; index-- )
        {
          SelectionRange selectionRange = selectionRanges[ index ];

          if( selectionRange.SelectionType != SelectionType.Selection )
            break;

          if( object.Equals( all, selectionRange ) )
            return;
        }

        // Set 'All'
        selectionRanges.Clear();
        selectionRanges.Add( all );

        this.RaiseUpdateSelectionProperties();
        this.RaiseSelectionChanged();
      }
    }

    /// <summary>
    /// Clearing here means a postponed press survives only until the next action. A keyboard or
    /// navigation action in between cancels it.
    /// </summary>
    private void UpdateExtendedSelection( ListBoxContainer container, SelectionAction action )
    {
      if( action != SelectionAction.MouseUp )
      {
        this.UpdateSelectionOnNextMouseUp.Clear();
      }

      switch( action )
      {
        case SelectionAction.CodeBehind:
          this.UpdateExtendedSelectionForCodeBehind( container );
          break;

        case SelectionAction.Navigation:
          this.UpdateExtendedSelectionForNavigation( container );
          break;

        case SelectionAction.MouseDown:
          this.UpdateExtendedSelectionForMouseDown( container );
          break;

        case SelectionAction.MouseUp:
          this.UpdateExtendedSelectionForMouseUp( container );
          break;

        case SelectionAction.Keyboard:
          this.UpdateExtendedSelectionForKeyboard( container );
          break;
      }
    }

    private void UpdateExtendedSelectionForCodeBehind( ListBoxContainer container )
    {
      if( ( container != null ) && ( container.IsSelectable ) )
      {
        this.ToggleItemSelection( container );
      }
    }

    private void UpdateExtendedSelectionForNavigation( ListBoxContainer container )
    {
      bool ctrlKey = ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control );
      bool shiftKey = ( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift );

      // With Ctrl alone, only PageUp, PageDown, Home and End change the selection, and they add
      // the focused item without clearing the others. Other navigation keys leave the selection as
      // it is.
      if( ctrlKey )
      {
        if( shiftKey )
        {
          this.DoRangeSelection( container );
          return;
        }

        // The ctrl key is pressed, only move the keyboard focus.
        Key lastNavigationKey = m_listBox.Panel.LastNavigationKey;

        if( ( lastNavigationKey == Key.PageUp ) || ( lastNavigationKey == Key.PageDown ) || ( lastNavigationKey == Key.End ) || ( lastNavigationKey == Key.Home ) )
        {
          if( ( container == null ) || ( !container.IsSelectable ) )
          {
            // Shouldn't happend, but just in case, reset the selection.
            this.UnselectAll();
            return;
          }

          // Adds this item on top of the existing ranges (unselect is false). The anchor type
          // becomes Selection while the anchor path is kept.
          this.SelectJustThisItem( container, container.DataPath, false );
          this.StartAnchor.Set( SelectionType.Selection );
        }
      }
      else
      {
        if( shiftKey )
        {
          if( !container.IsSelectable )
            return;

          // Replace the current selection.
          this.UnselectAll( false );

          // Only the anchor type is reset; its path stays, so the new range still starts at the
          // previous anchor. If no path was ever set, DoRangeSelection falls back to selecting
          // just this item and anchoring on it.
          this.StartAnchor.Set( SelectionType.Selection );

          // The clear above raised only UpdateSelectionProperties. DoRangeSelection raises
          // SelectionChanged once the new range is appended.
          this.DoRangeSelection( container );
        }
        else
        {
          if( ( container == null ) || ( !container.IsSelectable ) )
          {
            this.StartAnchor.Clear();

            // Shouldn't happend, but just in case, reset the selection.
            this.UnselectAll();
            return;
          }

          // Plain navigation moves the anchor to the new item, so a later Shift range starts
          // there.
          this.StartAnchor.Set( container.DataPath, SelectionType.Selection );

          this.SelectJustThisItem( container, container.DataPath );
        }
      }
    }

    private void UpdateExtendedSelectionForMouseDown( ListBoxContainer container )
    {
      bool ctrlKey = ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control );
      bool shiftKey = ( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift );

      if( ctrlKey )
      {
        if( shiftKey )
        {
          this.DoRangeSelection( container );
          return;
        }

        if( ( container != null ) && ( container.IsSelectable ) )
        {
          // A Ctrl press on an already-selected item does not toggle it yet. The anchor becomes an
          // Unselection anchor at this item, and the toggle waits for the mouse up on the same
          // container.
          if( container.IsSelected )
          {
            // We don't unselect it now, because the USER might want to drag that item(s). 
            this.StartAnchor.Set( container.DataPath, SelectionType.Unselection );
            this.UpdateSelectionOnNextMouseUp.Target = container;
          }
          else
          {
            this.StartAnchor.Set( container.DataPath, SelectionType.Selection );
            // A Ctrl press on an unselected item adds it to the existing selection instead of
            // replacing it.
            this.SelectJustThisItem( container, container.DataPath, false );
          }
        }
        else
        {
          // A Ctrl click on a null or non-selectable item drops the anchor but keeps the
          // selection.
          this.StartAnchor.Clear();
        }
      }
      else
      {
        if( shiftKey )
        {
          if( !container.IsSelectable )
            return;

          // Replace the current selection.
          this.UnselectAll( false );

          this.StartAnchor.Set( SelectionType.Selection );

          this.DoRangeSelection( container );
        }
        else
        {
          if( ( container == null ) || ( !container.IsSelectable ) )
          {
            this.StartAnchor.Clear();

            // Shouldn't happend, but just in case, reset the selection.
            this.UnselectAll();
            return;
          }

          // The same postponement applies without Ctrl. The later mouse up collapses the selection
          // to this item, so pressing one of several selected items keeps them all selected until
          // release.
          if( container.IsSelected )
          {
            // We don't unselect it now, because the USER might want to drag that item(s). 
            this.StartAnchor.Set( container.DataPath, SelectionType.Unselection );
            this.UpdateSelectionOnNextMouseUp.Target = container;
          }
          else
          {
            this.StartAnchor.Set( container.DataPath, SelectionType.Selection );

            this.SelectJustThisItem( container, container.DataPath );
          }
        }
      }
    }

    private void UpdateExtendedSelectionForMouseUp( ListBoxContainer container )
    {
      SelectionFlag selectionFlag = this.UpdateSelectionOnNextMouseUp;

      // The stored target must be the very container released over. A release over another
      // container, or after the target was collected, changes nothing.
      bool result = ( ( selectionFlag.UpdateSelection )
        && ( selectionFlag.Target == container ) );

      // Sanity check
      if( ( result ) && ( container != null ) && ( container.IsSelectable ) )
      {
        bool ctrlKey = ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control );
        bool shiftKey = ( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift );

        // With Ctrl the postponed press becomes a toggle, or a range from the anchor when Shift is
        // also held. Without Ctrl, the item becomes the only selection.
        if( ctrlKey )
        {
          if( shiftKey )
            this.DoRangeSelection( container );
          else
            this.ToggleItemSelection( container );
        }
        else
        {
          this.SelectJustThisItem( container, container.DataPath );
        }
      }

      // The flag is cleared in every case, so a stale target cannot act on a later release.
      selectionFlag.Clear();
    }

    private void UpdateExtendedSelectionForKeyboard( ListBoxContainer container )
    {
      // The container is recorded as pending even though the keyboard path acts immediately. A
      // MouseUp on the same container right after would then be handled like a postponed press.
      this.UpdateSelectionOnNextMouseUp.Target = container;

      bool ctrlKey = ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control );
      bool shiftKey = ( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift );

      if( shiftKey )
      {
        if( ctrlKey )
        {
          this.DoRangeSelection( container );
          return;
        }

        if( !container.IsSelectable )
          return;

        // Replace the current selection.
        this.UnselectAll( false );

        this.StartAnchor.Set( SelectionType.Selection );

        this.DoRangeSelection( container );
      }
      else
      {
        if( ( container != null ) && ( container.IsSelectable ) )
        {
          this.ToggleItemSelection( container );
          // Example: toggling an unselected item makes IsSelected true, so !IsSelected is false
          // and the anchor type is Selection. A following Shift range from here then selects.
          // Toggling a selected item gives an Unselection anchor instead.
          this.StartAnchor.Set( container.DataPath, GetSelectionType( !container.IsSelected ) );
        }
      }
    }

    /// <summary>
    /// In Multiple mode, navigation actions leave the selection unchanged.
    /// </summary>
    private void UpdateMultipleSelection( ListBoxContainer container, SelectionAction action )
    {
      if( action != SelectionAction.MouseUp )
      {
        this.UpdateSelectionOnNextMouseUp.Clear();
      }

      switch( action )
      {
        case SelectionAction.CodeBehind:
          this.UpdateMultipleSelectionForCodeBehind( container );
          break;

        case SelectionAction.MouseDown:
          this.UpdateMultipleSelectionForMouseDown( container );
          break;

        case SelectionAction.MouseUp:
          this.UpdateMultipleSelectionForMouseUp( container );
          break;

        case SelectionAction.Keyboard:
          this.UpdateMultipleSelectionForKeyboard( container );
          break;

        case SelectionAction.Navigation:
          break;
      }
    }

    private void UpdateMultipleSelectionForCodeBehind( ListBoxContainer container )
    {
      if( ( container != null ) && ( container.IsSelectable ) )
      {
        this.ToggleItemSelection( container );
      }
    }

    private void UpdateMultipleSelectionForMouseDown( ListBoxContainer container )
    {
      if( ( container != null ) && ( container.IsSelectable ) )
      {
        // A press on a selected item is postponed so the release can toggle it off. A press on an
        // unselected item adds it at once without clearing the others.
        if( container.IsSelected )
        {
          this.UpdateSelectionOnNextMouseUp.Target = container;
        }
        else
        {
          this.SelectJustThisItem( container, container.DataPath, false );
        }
      }
    }

    private void UpdateMultipleSelectionForMouseUp( ListBoxContainer container )
    {
      SelectionFlag selectionFlag = this.UpdateSelectionOnNextMouseUp;

      bool result = ( ( selectionFlag.UpdateSelection )
        && ( container == selectionFlag.Target ) );

      // Sanity check
      if( ( result ) && ( container != null ) && ( container.IsSelectable ) )
      {
        this.ToggleItemSelection( container );
      }

      selectionFlag.Clear();
    }

    private void UpdateMultipleSelectionForKeyboard( ListBoxContainer container )
    {
      if( ( container != null ) && ( container.IsSelectable ) )
      {
        this.ToggleItemSelection( container );
      }
    }

    private void UpdateSingleSelection( ListBoxContainer container, SelectionAction action )
    {
      if( action != SelectionAction.MouseUp )
      {
        this.UpdateSelectionOnNextMouseUp.Clear();
      }

      bool updateSelection = false;

      bool ctrlKey = ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control );

      // With Ctrl, only PageUp, PageDown, Home and End move the single selection; other navigation
      // keys leave it alone.
      if( action == SelectionAction.Navigation )
      {
        if( !ctrlKey )
        {
          updateSelection = true;
        }
        else
        {
          // The ctrl key is pressed, only move the keyboard focus.
          Key lastNavigationKey = m_listBox.Panel.LastNavigationKey;

          if( ( lastNavigationKey == Key.PageUp ) || ( lastNavigationKey == Key.PageDown ) || ( lastNavigationKey == Key.End ) || ( lastNavigationKey == Key.Home ) )
          {
            updateSelection = true;
          }
        }
      }
      else
      {
        // In Single mode presses act immediately, so a mouse up never changes the selection.
        if( action == SelectionAction.MouseUp )
        {
          return;
        }

        updateSelection = true;
      }

      if( !updateSelection )
        return;


      if( ( container != null ) && ( container.IsSelectable ) )
      {
        // With Ctrl, or from code behind, acting on the selected item clears the selection, so the
        // item toggles. Otherwise the item always becomes the one selected item.
        if( ctrlKey || ( action == SelectionAction.CodeBehind ) )
        {
          if( !container.IsSelected )
          {
            this.SelectJustThisItem( container, container.DataPath );
          }
          else
          {
            this.UnselectAll();
          }
        }
        else
        {
          this.SelectJustThisItem( container, container.DataPath );
        }
      }
      else
      {
        // A null or non-selectable target clears the selection.
        this.UnselectAll();
      }
    }

    internal void UnselectAllHelper()
    {
      using( this.DeferNotifySelectionChanged() )
      {
        this.UnselectAll( true );
      }
    }

    private void UnselectAll()
    {
      this.UnselectAll( true );
    }

    /// <summary>
    /// Clearing raises UpdateSelectionProperties whenever ranges existed, but SelectionChanged only
    /// when notify is true. The callers passing false go on to add a range and raise
    /// SelectionChanged from that step. The exception is SelectJustThisItem finding the same single
    /// range again.
    /// </summary>
    private void UnselectAll( bool notify )
    {
      bool hasChanged = false;

      if( m_listBox.SelectedRanges.Count > 0 )
      {
        m_listBox.SelectedRanges.Clear();
        hasChanged = true;
      }

      if( hasChanged )
      {
        this.RaiseUpdateSelectionProperties();
      }

      if( notify )
      {
        if( hasChanged )
        {
          this.RaiseSelectionChanged();
        }
      }
    }

    /// <summary>
    /// Both events are raised inside a deferral scope, so handlers see IsUpdatingSelection as true.
    /// </summary>
    internal void NotifySelectionChanged()
    {
      using( this.DeferNotifySelectionChanged() )
      {
        this.RaiseUpdateSelectionProperties();
        this.RaiseSelectionChanged();
      }
    }

    private void SelectJustThisItem( ListBoxContainer container, DataPath dataPath )
    {
      this.SelectJustThisItem( container, dataPath, true );
    }

    /// <summary>
    /// With unselect, everything is cleared first and then the single-item range is appended.
    /// Without it, the range is simply added after the existing ones.
    /// </summary>
    private void SelectJustThisItem( ListBoxContainer container, DataPath dataPath, bool unselect )
    {
      IList<SelectionRange> selectionRanges = m_listBox.SelectedRanges;

      SelectionRange oldSelectedRange = null;

      if( unselect )
      {
        // The previous range is remembered only when it was the sole one, so reselecting the one
        // selected item can be recognised as no change.
        if( selectionRanges.Count == 1 )
        {
          oldSelectedRange = selectionRanges.Single();
        }

        this.UnselectAll( false );
      }


      SelectionRange selectionRange = SelectionRangeHelper( this.DataHelper, dataPath, true, dataPath, true, SelectionType.Selection );

      selectionRanges.Add( selectionRange );

      if( container != null )
      {
        container.SelectionRange = selectionRange;
        container.SetIsSelectedInternal( true );
      }


      // Example: the list holds one range for item A and A is chosen again. The old range equals
      // the new one, so SelectionChanged is skipped even though the list was rebuilt. With
      // unselect false, oldSelectedRange stays null and the event always fires.
      // UpdateSelectionProperties comes only from the clear, and only when ranges existed.
      bool hasChanged = ( ( oldSelectedRange == null ) || ( !object.Equals( oldSelectedRange, selectionRange ) ) );
      if( hasChanged )
      {
        this.RaiseSelectionChanged();
      }
    }

    private void ToggleItemSelection( ListBoxContainer container )
    {
      SelectionRange sr = container.SelectionRange;

      // When the container's own single-item range is the last entry, it is replaced by a copy
      // with the type flipped. Repeated toggles of one item therefore do not grow the list.
      // Otherwise a new range is appended.
      if( ( sr != null ) && ( sr.IsSingleItem ) && ( m_listBox.SelectedRanges.Any() ) && ( m_listBox.SelectedRanges.Last() == sr ) )
      {
        SelectionRange newRange = new SelectionRange( sr );

        newRange.SelectionType = ToggleSelectionType( sr.SelectionType );

        m_listBox.SelectedRanges[ m_listBox.SelectedRanges.Count - 1 ] = newRange;
      }
      else
      {
        DataPath dataPath = container.DataPath;
        // The new range has the type opposite to the current state: a selected item gets an
        // Unselection range, an unselected one a Selection range.
        SelectionRange newRange = SelectionRangeHelper( this.DataHelper, dataPath, true, dataPath, true, GetSelectionType( container.IsSelected ) );

        m_listBox.SelectedRanges.Add( newRange );

        container.SelectionRange = newRange;
      }

      // The container flag is flipped only after the ranges are edited, because the branch above
      // reads IsSelected to pick the range type.
      container.SetIsSelectedInternal( !container.IsSelected );

      this.RaiseUpdateSelectionProperties();
      this.RaiseSelectionChanged();
    }

    private void DoRangeSelection( ListBoxContainer container )
    {
      if( container == null )
      {
        throw new ArgumentNullException( "container cannot be null." );
      }

      if( !container.IsSelectable )
      {
        return;
      }

      // With no anchor path, the clicked item becomes the anchor and is added as a single item.
      // The anchor type is computed from the item's state before it is selected.
      if( !this.StartAnchor.IsSet )
      {
        UpdateStartAnchorPath( container );

        this.SelectJustThisItem( container, container.DataPath, false );
        return;
      }

      DataPath rangeStart = this.StartAnchor.Path;
      DataPath rangeEnd = container.DataPath;

      // The ends are ordered through the data helper, so the range always runs from the earlier
      // path to the later one. Example: anchor at the 7th item and target at the 3rd gives Compare
      // > 0, a swap, and a range from the 3rd to the 7th.
      if( this.Compare( rangeStart, rangeEnd ) > 0 )
      {
        Swap( ref rangeStart, ref rangeEnd );
      }

      // The anchor type decides whether the whole span is selected or unselected. The range is
      // appended without removing earlier ones.
      SelectionRange newRange = SelectionRangeHelper( this.DataHelper, rangeStart, true, rangeEnd, true, this.StartAnchor.Type );

      m_listBox.SelectedRanges.Add( newRange );

      this.RaiseUpdateSelectionProperties();
      this.RaiseSelectionChanged();
    }

    private static SelectionType GetSelectionType( bool unselect )
    {
      return ( unselect ) ? SelectionType.Unselection : SelectionType.Selection;
    }

    private void UpdateStartAnchorPath( ListBoxContainer container )
    {
      if( ( container != null ) && ( container.IsSelectable ) )
      {
        // An already-selected item yields an Unselection anchor, so a range started from it
        // unselects.
        SelectionType selectionType = GetSelectionType( container.IsSelected );

        this.StartAnchor.Set( container.DataPath, selectionType );
      }
      else
      {
        this.StartAnchor.Clear();
      }
    }

    internal static SelectionRange SelectionRangeHelper( IDataSourceWrapperHelper dataHelper, DataPath rangeStart, bool startInclusive, DataPath rangeEnd, bool endInclusive, SelectionType selectionType )
    {
      // Both ends must have the same Depth; paths of different depths throw
      // InvalidOperationException.
      if( rangeStart.Depth != rangeEnd.Depth )
      {
        throw new InvalidOperationException( "rangeStart is not consistent with rangeEnd. DataPaths do not have same size." );
      }

      // Each end must convert back to a data item through the helper. An end that converts to null
      // throws ArgumentException naming that end.
      object startData = dataHelper.ConvertBack( rangeStart );
      object endData = dataHelper.ConvertBack( rangeEnd );

      if( startData == null )
      {
        throw new ArgumentException( "rangeStart contains invalid data. ", "rangeStart" );
      }

      if( endData == null )
      {
        throw new ArgumentException( "rangeEnd contains invalid data. ", "rangeEnd" );
      }

      SelectionRange result;

      // Identical ends give a single-item range. Otherwise the start and end infos are filled from
      // the two paths.
      if( rangeStart == rangeEnd )
      {
        result = new SelectionRange( rangeStart );
      }
      else
      {
        result = new SelectionRange();

        result.StartRangeInfos.FromPath( rangeStart );
        result.EndRangeInfos.ToPath( rangeEnd );
      }

      result.SelectionType = selectionType;

      // Inclusiveness is set after either construction, so both kinds of range take the caller's
      // flags.
      result.StartRangeInfos.IsInclusive = startInclusive;
      result.EndRangeInfos.IsInclusive = endInclusive;

      return result;
    }

    private static void Swap<T>( ref T x, ref T y )
    {
      T temp = x;

      x = y;
      y = temp;
    }

    /// <summary>
    /// Only Selection and Unselection can be flipped; any other value throws NotSupportedException.
    /// </summary>
    private static SelectionType ToggleSelectionType( SelectionType selectionType )
    {
      switch( selectionType )
      {
        case SelectionType.Selection:
          return SelectionType.Unselection;
        case SelectionType.Unselection:
          return SelectionType.Selection;
        default:
          throw new NotSupportedException();
      }
    }

    private int Compare( DataPath x, DataPath y )
    {
      return this.DataHelper.Compare( x, y );
    }

    /// <summary>
    /// IsSet depends on the path alone. Set with only a type changes the type but does not make an
    /// unset anchor usable. Clear drops the path but keeps the last type.
    /// </summary>
    private sealed class AnchorPath
    {
      internal AnchorPath()
      {
      }

      public bool IsSet
      {
        get
        {
          return ( m_path != null );
        }
      }

      /// <summary>
      /// Reading Path or Type while unset throws InvalidOperationException, so callers check IsSet
      /// first.
      /// </summary>
      public DataPath Path
      {
        get
        {
          if( !this.IsSet )
            throw new InvalidOperationException();

          return m_path;
        }
      }

      public SelectionType Type
      {
        get
        {
          if( !this.IsSet )
            throw new InvalidOperationException();

          return m_selectionType;
        }
      }

      public void Set( DataPath path, SelectionType selectionType )
      {
        if( path == null )
          throw new ArgumentNullException( "path" );

        m_path = path;
        m_selectionType = selectionType;
      }

      public void Set( SelectionType selectionType )
      {
        m_selectionType = selectionType;
      }

      public void Clear()
      {
        m_path = null;
      }

      private DataPath m_path;
      private SelectionType m_selectionType;
    }

    /// <summary>
    /// The target is held through a WeakReference, so a pending press does not keep its container
    /// alive. Once the container is collected, Target reads as null.
    /// </summary>
    private sealed class SelectionFlag
    {
      internal SelectionFlag()
      {
      }

      public bool UpdateSelection
      {
        get
        {
          return m_updateSelection;
        }
      }

      public ListBoxContainer Target
      {
        get
        {
          // Returns null whenever no update is pending, even if a reference is still held.
          if( !m_updateSelection || ( m_target == null ) )
            return null;

          return m_target.Target as ListBoxContainer;
        }

        set
        {
          if( value == null )
          {
            this.Clear();
            return;
          }

          if( m_target == null )
          {
            m_target = new WeakReference( value );
            m_updateSelection = true;
            return;
          }

          // Assigning the container already stored leaves the flag as it is. Any other container,
          // including one replacing a collected target, is stored and marks an update pending.
          ListBoxContainer container = m_target.Target as ListBoxContainer;
          if( container != value )
          {
            m_target = new WeakReference( value );
            m_updateSelection = true;
          }
        }
      }

      public void Clear()
      {
        m_target = null;
        m_updateSelection = false;
      }

      private bool m_updateSelection;
      private WeakReference m_target;
    }

    private class DeferNotifySelectionChangedDisposable : IDisposable
    {
      public DeferNotifySelectionChangedDisposable( SelectionManager manager )
      {
        if( manager == null )
        {
          throw new ArgumentNullException( "manager" );
        }

        m_manager = manager;
        // The increment here pairs with a single decrement in Dispose. m_manager is nulled there,
        // so a second Dispose does nothing.
        m_manager.m_isUpdatingSelection++;
      }

      public void Dispose()
      {
        if( m_manager == null )
          return;

        m_manager.m_isUpdatingSelection--;

        m_manager = null;
      }

      private SelectionManager m_manager;
    }

    private SelectionMode m_selectionMode;


    // Use to defer 'SelectionChanged' event.
    // It teels if we're currently updating the selection.
    private int m_isUpdatingSelection;


    /// <summary>
    /// The list box whose SelectedRanges, DataSourceWrapper and Panel every operation here goes
    /// through.
    /// </summary>
    private readonly Xceed.Silverlight.ListBox.ListBox m_listBox;
    private readonly AnchorPath m_startAnchor = new AnchorPath();
    private readonly SelectionFlag m_mouseUpSelection = new SelectionFlag();
  }
}
