/*
 * Extends the base autocomplete box so that searching is handed to a bound command: each new
 * prefix goes to SearchCommand as an AutoCompleteSearchCommandArgs, and results arrive when that
 * command fills ItemsSource. OnPopulating and the pager's page changes both send searches, mark
 * the control busy and subscribe OnPopupCollectionChanged. That handler later clears the busy
 * state, picks between the result list and the no-results content, and sets the pager buttons.
 * Choosing an item runs SelectedItemCommand when the drop-down closes, gated by IsSelectionValid,
 * which Enter and the pointer over the result list set. The lastSearchText field decides whether
 * typing starts a new search and is re-sent on paging.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Infrastructure.Util;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Brinotec.Client.Infrastructure.Util;
using System.Collections.Specialized;

namespace Brinotec.Client.Infrastructure.Controls
{
    public class AutoCompleteBoxEx : AutoCompleteBox
    {
        /// <summary>
        /// Sent as SearchText in place of the encoded text whenever the remembered search text
        /// contains "??", both for a new search and for a page change.
        /// </summary>
        public const string SearchTextAll = "~all";
        /// <summary>
        /// True between Unloaded and the next Loaded; the key, populating, selection and
        /// drop-down-closing overrides return early while it is set.
        /// </summary>
        private bool hasUnloaded;
        /// <summary>
        /// Looked up lazily by HasResultsChanged from template part "ccNoResults" and shown only
        /// while HasResults is false.
        /// </summary>
        private ContentControl PopupContentControl;
        private RadBusyIndicator LoadingIndicator;
        /// <summary>
        /// Same template part "Selector" as ResultPopupListBox, but looked up separately by
        /// HasResultsChanged and shown only while HasResults is true.
        /// </summary>
        private ListBox PopupListBox;
        /// <summary>
        /// Trimmed text of the last search, kept in its typed case. OnPopulating compares it
        /// case-insensitively to decide whether to search again, paging re-sends it, and a "??"
        /// inside it selects SearchTextAll and clears Text once results arrive.
        /// </summary>
        private string lastSearchText;

        /// <summary>
        /// Drives the visibility of template part "biLoading"; set true when a search is sent and
        /// false by OnPopupCollectionChanged once results or an empty list are seen.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.RegisterAttached(
            "IsBusy",
            typeof(bool),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(false, IsBusyChanged));

        /// <summary>
        /// When true, OnKeyDown lets through a key reported as Key.Unknown with platform key code
        /// 191, even if the URL character checks marked it handled.
        /// </summary>
        public static readonly DependencyProperty AllowSlashProperty = DependencyProperty.RegisterAttached(
            "AllowSlash",
            typeof(bool),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(false));

        /// <summary>
        /// Switches between the result list and the no-results content; see HasResultsChanged.
        /// </summary>
        public static readonly DependencyProperty HasResultsProperty = DependencyProperty.RegisterAttached(
            "HasResults",
            typeof(bool),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(false, HasResultsChanged));

        /// <summary>
        /// Besides locking the inner text box, this makes the guarded overrides return early, so no
        /// search or selection command runs.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.RegisterAttached(
            "IsReadOnly",
            typeof(bool),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(false, IsReadOnlyChanged));

        /// <summary>
        /// Receives AutoCompleteSearchCommandArgs, with PageNumber -1 for a new search from
        /// OnPopulating and the pager's new index for a page change.
        /// </summary>
        public static readonly DependencyProperty SearchCommandProperty = DependencyProperty.RegisterAttached(
            "SearchCommand",
            typeof(ICommand),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(OnSearchCommandChanged));

        /// <summary>
        /// Executed with SelectedItem as its parameter when the drop-down closes; see
        /// OnDropDownClosing.
        /// </summary>
        public static readonly DependencyProperty SelectedItemCommandProperty = DependencyProperty.RegisterAttached(
            "SelectedItemCommand",
            typeof(ICommand),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(OnSelectedItemCommandChanged));

        /// <summary>
        /// When true, the command runs only on a confirmed selection, after which Text and the
        /// selection are cleared; leaving focus with no selection also clears the text.
        /// </summary>
        public static readonly DependencyProperty RemoveItemOnSelectionProperty = DependencyProperty.RegisterAttached(
            "RemoveItemOnSelection",
            typeof(bool),
            typeof(AutoCompleteBoxEx),
            new PropertyMetadata(false, OnRemoveItemOnSelectionChanged));

        /// <summary>
        /// Placeholder text: put back into an empty box on lost focus and removed again on got
        /// focus.
        /// </summary>
        public static readonly DependencyProperty DefaultTextAfterCommandExecutionProperty =
            DependencyProperty.RegisterAttached(
                "DefaultTextAfterCommandExecution",
                typeof(string),
                typeof(AutoCompleteBoxEx),
                new PropertyMetadata(OnSetDefaultTextAfterCommandExecutionCallback));

        // Constructors
        public AutoCompleteBoxEx()
        {
            // Loaded and Unloaded toggle hasUnloaded, so the guarded overrides stay inert while
            // the control is out of the visual tree.
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
        }

        public void ResetLastSearchText()
        {
            // Clearing the remembered search makes the next populating count as new even for the
            // same text. Example: after a search for "abc", calling this and typing "abc" again
            // sends a fresh search.
            this.lastSearchText = string.Empty;
            this.Text = string.Empty;
        }

        private static void IsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
            var autoCompleteBoxEx = d as AutoCompleteBoxEx;
            if (autoCompleteBoxEx != null)
            {
                // Template parts exist only after the template is applied; before that the lookup
                // gives null and the change has no visible effect.
                var biLoading = autoCompleteBoxEx.GetTemplateChild("biLoading") as UIElement;
                if (biLoading != null)
                {
                    biLoading.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private static void HasResultsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
            var autoCompleteBoxEx = d as AutoCompleteBoxEx;
            // Both parts are looked up together and then cached, so the first change after the
            // template is applied fills them.
            if (autoCompleteBoxEx.PopupListBox == null
                                          || autoCompleteBoxEx.PopupContentControl == null)
            {
                autoCompleteBoxEx.PopupListBox = autoCompleteBoxEx.GetTemplateChild("Selector") as ListBox;
                autoCompleteBoxEx.PopupContentControl = autoCompleteBoxEx.GetTemplateChild("ccNoResults") as ContentControl;
            }

            // Exactly one of the two parts is visible: the list for true, the no-results content
            // for false.
            autoCompleteBoxEx.PopupListBox.SetValue(VisibilityProperty, value ? Visibility.Visible : Visibility.Collapsed);
            autoCompleteBoxEx.PopupContentControl.SetValue(VisibilityProperty, !value ? Visibility.Visible : Visibility.Collapsed);
        }

        private static void IsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;

            var autoCompleteBoxEx = d as AutoCompleteBoxEx;
            if (autoCompleteBoxEx != null)
            {
                var part = autoCompleteBoxEx.GetTemplateChild("Text") as TextBox;
                if (part != null)
                {
                    // Read-only and not hit-testable together, so the inner box neither edits nor
                    // takes mouse input.
                    part.IsReadOnly = value;
                    part.IsHitTestVisible = !value;
                }
            }
        }

        /// <summary>
        /// No side effect; OnDropDownClosing reads the current command each time it runs.
        /// </summary>
        private static void OnSelectedItemCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// No side effect; OnPopulating and ResultPager_PageIndexChanged read SearchCommand each
        /// time they search.
        /// </summary>
        private static void OnSearchCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// No side effect; the focus handlers read the value whenever focus moves.
        /// </summary>
        private static void OnSetDefaultTextAfterCommandExecutionCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// No side effect; OnLostFocus and OnDropDownClosing read the flag when they run.
        /// </summary>
        private static void OnRemoveItemOnSelectionChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
        }

        public bool IsBusy
        {
            get { return (bool)this.GetValue(IsBusyProperty); }
            set { this.SetValue(IsBusyProperty, value); }
        }

        public bool AllowSlash
        {
            get { return (bool)this.GetValue(AllowSlashProperty); }
            set { this.SetValue(AllowSlashProperty, value); }
        }

        public bool HasResults
        {
            get { return (bool)this.GetValue(HasResultsProperty); }
            set { this.SetValue(HasResultsProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        public ICommand SearchCommand
        {
            get { return (ICommand)this.GetValue(SearchCommandProperty); }
            set { this.SetValue(SearchCommandProperty, value); }
        }

        public ICommand SelectedItemCommand
        {
            get { return (ICommand)this.GetValue(SelectedItemCommandProperty); }
            set { this.SetValue(SelectedItemCommandProperty, value); }
        }

        public bool RemoveItemOnSelection
        {
            get { return (bool)this.GetValue(RemoveItemOnSelectionProperty); }
            set { this.SetValue(RemoveItemOnSelectionProperty, value); }
        }

        public string DefaultTextAfterCommandExecution
        {
            get { return (string)this.GetValue(DefaultTextAfterCommandExecutionProperty); }
            set { this.SetValue(DefaultTextAfterCommandExecutionProperty, value); }
        }
        
        /// <summary>
        /// Template part "Popup"; OnPopulating and paging set its IsOpen directly in addition to
        /// IsDropDownOpen.
        /// </summary>
        public Popup Popup { get; private set; }

        public ListBox ResultPopupListBox { get; private set; }

        /// <summary>
        /// Template part "pager". Without it every key is marked handled in OnKeyDown, and while it
        /// is visible the drop-down refuses to close with nothing selected.
        /// </summary>
        public RadDataPager ResultPager { get; private set; }

        /// <summary>
        /// Set by Enter on an open drop-down with a selection or by the pointer entering the list
        /// while open; cleared by pointer leave, after the command runs and on template apply. In
        /// remove mode it gates SelectedItemCommand.
        /// </summary>
        public bool IsSelectionValid { get; private set; }

        #region override event handling

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are looked up only while still null, so a later template application keeps the
            // first ones found.
            if (this.Popup == null)
            {
                this.Popup = this.GetTemplateChild("Popup") as Popup;
            }

            if (this.ResultPopupListBox == null)
            {
                this.ResultPopupListBox = this.GetTemplateChild("Selector") as ListBox;
            }

            if (this.ResultPager == null)
            {
                this.ResultPager = this.GetTemplateChild("pager") as RadDataPager;
            }

            if (this.ResultPager != null)
            {
                // A page change on the pager sends a new search for the same text; see
                // ResultPager_PageIndexChanged.
                this.ResultPager.PageIndexChanged += this.ResultPager_PageIndexChanged;
            }

            if (this.ResultPopupListBox != null)
            {
                // Hovering the list confirms the selection, so a drop-down closing while the
                // pointer is over it passes the IsSelectionValid test in OnDropDownClosing.
                this.ResultPopupListBox.MouseEnter += this.OnResultPopupMouseEnter;
                this.ResultPopupListBox.MouseLeave += this.OnResultPopupMouseLeave;
            }

            this.IsSelectionValid = false;
        }

        private void ResultPager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            // Skips the move from -1 to 0: the EndlessPagedCollectionView starts at index -1, and
            // the search for that first page was already sent by OnPopulating with PageNumber -1.
            // Any other change, such as 0 to 1, searches again.
            if (e.NewPageIndex == 0 && e.OldPageIndex == -1)
            {
                return;
            }

            // Any stored text containing "??" maps to SearchTextAll here; other text is encoded as for the first page.
            string searchText = !this.lastSearchText.Contains("??") ? DataEncoder.EncodeParameter(this.lastSearchText) : SearchTextAll;

            var commandArgs = new AutoCompleteSearchCommandArgs()
            {
                SearchText = searchText,
                PageNumber = e.NewPageIndex
            };

            if (this.SearchCommand != null)
            {
                this.SearchCommand.Execute(commandArgs);
            }

            // Same state as a new search: busy, list shown and popup open until
            // OnPopupCollectionChanged sees the new items; Tag is reset so the next selection is
            // remembered afresh.
            this.IsBusy = true;
            this.IsDropDownOpen = true;
            this.Popup.IsOpen = true;
            this.HasResults = true;
            this.Tag = null;
            (this.ItemsSource as INotifyCollectionChanged).CollectionChanged += this.OnPopupCollectionChanged;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (this.Visibility == Visibility.Collapsed || !this.IsEnabled || this.IsReadOnly
                || this.hasUnloaded)
            {
                // Returning early also skips the base handler, so the key has no effect at all in
                // these states.
                return;
            }

            bool shift = e.Key == Key.Shift;
            if (e.Key == Key.Enter)
            {
                // Enter never reaches the base control. With an item selected in an open drop-down
                // it confirms the choice; OnKeyUp then closes the drop-down, and the closing runs
                // SelectedItemCommand.
                e.Handled = true;
                if (this.IsDropDownOpen && this.SelectedItem != null)
                {
                    this.IsSelectionValid = true;
                }
            }
            else
            {
                // Keys flagged by the URL checks are marked handled before the base handler sees
                // them.
                e.Handled = SpecialCharacters.IsUrlReserved(e.Key)
                         || SpecialCharacters.IsUrlUnsafe(e.Key, e.PlatformKeyCode, shift);

                if (this.AllowSlash && e.Key == Key.Unknown && e.PlatformKeyCode == 191)
                {
                    e.Handled = false;
                }

                // Without a pager, or while Text is exactly "??", every key is marked handled; the
                // base handler still runs afterwards.
                if (this.ResultPager == null
                    || (this.Text != null && this.Text.Equals("??")))
                {
                    e.Handled = true;
                }

                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (this.Visibility == Visibility.Collapsed || !this.IsEnabled || this.IsReadOnly
                || this.hasUnloaded)
            {
                return;
            }

            // Closing here leads into OnDropDownClosing, where a selection confirmed by Enter in
            // OnKeyDown is passed to SelectedItemCommand.
            if (e.Key == Key.Enter && this.IsDropDownOpen)
            {
                this.IsDropDownOpen = false;
                e.Handled = true;
            }

            base.OnKeyUp(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Removes the placeholder on entry so typing starts from an empty box; OnLostFocus
            // puts it back if the box is left empty.
            if (this.Text == this.DefaultTextAfterCommandExecution)
            {
                this.Text = string.Empty;
            }

            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Refills an empty box with the placeholder; a null placeholder leaves it empty.
            if (string.IsNullOrEmpty(this.Text)
                && this.DefaultTextAfterCommandExecution != null)
            {
                this.Text = this.DefaultTextAfterCommandExecution;
            }

            // Runs after the placeholder step, so the selection is dropped only when the box is
            // still empty and the drop-down is closed.
            if (string.IsNullOrEmpty(this.Text)
                && this.SelectedItem != null && !this.IsDropDownOpen)
            {
                this.SelectedItem = null;
            }

            // With exactly one result, some text and no selection, that result is selected.
            // Example: typing "abc" that returned one item, then tabbing away, selects it;
            // ItemsSource is cast to a collection and a list here.
            if (!this.RemoveItemOnSelection 
                && this.SelectedItem == null
                && ((System.Collections.ICollection) this.ItemsSource).Count == 1
                && !string.IsNullOrEmpty(this.Text))
            {
                this.SelectedItem = ((System.Collections.IList) this.ItemsSource)[0];
            }

            // In remove mode, leaving without a selection clears whatever is in the box, including
            // a placeholder set just above.
            if (this.RemoveItemOnSelection && this.SelectedItem == null)
            {
                this.Text = string.Empty;
            }

            base.OnLostFocus(e);
        }

        protected override void OnPopulating(PopulatingEventArgs e)
        {
            if (this.Visibility == Visibility.Collapsed || !this.IsEnabled || this.IsReadOnly
                || this.hasUnloaded)
            {
                return;
            }

            // Cancels the base control's own population; results come only from SearchCommand
            // filling ItemsSource.
            e.Cancel = true;
            if (this.lastSearchText == null)
            {
                // A null value is treated as empty so the comparison below can run.
                this.lastSearchText = string.Empty;
            }

            // Trimmed, case-insensitive comparison. Example: last search "abc" and typed " ABC "
            // give "ABC" on both sides, so the popup is just reopened; typed "abd" searches again.
            if (e.Parameter.ToUpper().Trim() != this.lastSearchText.ToUpper())
            {
                // Stored before the length check, so a too-short prefix still becomes the
                // remembered text.
                this.lastSearchText = e.Parameter.Trim();
              
                // Nothing is sent without a popup part or below MinimumPrefixLength. Example: with
                // MinimumPrefixLength 3, "ab" is stored but no search is sent.
                if (this.Popup != null && this.lastSearchText.Length >= this.MinimumPrefixLength)
                {
                    var commandArgs = new AutoCompleteSearchCommandArgs()
                    {
                        SearchText = !this.lastSearchText.Contains("??") ? DataEncoder.EncodeParameter(this.lastSearchText) : SearchTextAll,
                        PageNumber = -1
                    };

                    if (this.SearchCommand != null)
                    {
                        this.SearchCommand.Execute(commandArgs);
                    }

                    if (this.ResultPager != null)
                    {
                        this.ResultPager.Visibility = Visibility.Visible;
                    }

                    // Each search gives the pager a fresh forward-only view over the current
                    // ItemsSource; it starts at page -1 and reports no total, so the pager never
                    // reaches a last page.
                    var endlessCollectionView = new EndlessPagedCollectionView(this.ItemsSource as System.Collections.IList);
                    if (this.ResultPager != null)
                    {
                        this.ResultPager.Source = endlessCollectionView;
                    }
                    // Shows the list and busy indicator while waiting; Tag is cleared so
                    // OnSelectionChanged remembers the first selection of these results.
                    this.IsDropDownOpen = true;
                    this.Popup.IsOpen = true;
                    this.HasResults = true;
                    this.IsBusy = true;
                    this.Tag = null;
                    (this.ItemsSource as INotifyCollectionChanged).CollectionChanged += this.OnPopupCollectionChanged;
                }
            }
            else
            {
                // Same text as last time: no search is sent, the popup is reopened on the existing
                // results.
                this.IsDropDownOpen = true;
                this.Popup.IsOpen = true;
            }

            // The base handler runs with the event already cancelled.
            base.OnPopulating(e);
        }

        protected override void OnPopulated(PopulatedEventArgs e)
        {
            base.OnPopulated(e);
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Collapsed || !this.IsEnabled || this.IsReadOnly
                || this.hasUnloaded)
            {
                return;
            }

            if (this.Tag == null)
            {
                // Tag holds the first item selected since it was last cleared. On the next change,
                // a different non-null item arriving while the drop-down is closed is replaced by
                // the remembered one; otherwise the memory is cleared. Example: Tag holds A, the
                // drop-down is closed and B gets selected, so A is restored.
                this.Tag = this.SelectedItem;
            }
            else
            {
                if (this.SelectedItem != null && this.SelectedItem != this.Tag && !this.IsDropDownOpen)
                {
                    this.SelectedItem = this.Tag;
                    this.Tag = null;
                }
                else
                {
                    this.Tag = null;
                }
            }

            base.OnSelectionChanged(e);
        }

        protected override void OnDropDownClosing(RoutedPropertyChangingEventArgs<bool> e)
        {
            if (this.Visibility == Visibility.Collapsed || !this.IsEnabled || this.IsReadOnly
                || this.hasUnloaded)
            {
                return;
            }

            // In remove mode the command needs a confirmed selection; otherwise any selection runs
            // it. Afterwards remove mode clears Text and the selection for the next pick.
            if (this.SelectedItem != null
                && this.SelectedItemCommand != null
                && (!this.RemoveItemOnSelection || this.IsSelectionValid))
            {
                this.SelectedItemCommand.Execute(this.SelectedItem);
                this.IsSelectionValid = false;
                if (this.RemoveItemOnSelection)
                {
                    this.Text = string.Empty;
                    this.SelectedItem = null;
                }
            }
            else if (this.ResultPager != null
                && this.ResultPager.Visibility == Visibility.Visible
                && this.SelectedItem == null)
            {
                // With the pager visible and nothing selected, the close is cancelled and the list
                // stays open for paging.
                e.Cancel = true;
            }

            base.OnDropDownClosing(e);
        }

        protected virtual void OnResultPopupMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the list withdraws the confirmation that hovering gave.
            this.IsSelectionValid = false;
        }

        protected virtual void OnResultPopupMouseEnter(object sender, MouseEventArgs e)
        {
            if (this.IsDropDownOpen)
            {
                this.IsSelectionValid = true;
            }
        }

        #endregion override event handling

        #region other event handling methods

        protected virtual void OnPopupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A non-empty add during a search ends the busy state and unsubscribes, so later
            // changes are ignored until the next search subscribes again. If the add arrives but
            // sender is not a non-empty list, nothing happens.
            if (e.NewItems != null
                && e.NewItems.Count > 0
                && this.IsBusy)
            {
                var collection = sender as System.Collections.IList;
                if (collection != null && collection.Count > 0)
                {
                    this.IsBusy = false;
                    this.HasResults = true;

                    // A "??" search sent SearchTextAll, so the "??" left in the box is cleared
                    // once results arrive.
                    if (this.lastSearchText.Contains("??"))
                    {
                        this.Text = string.Empty;
                    }

                    (collection as INotifyCollectionChanged).CollectionChanged -= this.OnPopupCollectionChanged;
                    return;
                }
            }
            else
            {
                // Any other notification, such as a reset, a removal or a change while not busy,
                // is checked on a DispatcherTimer tick. The interval is 300 TimeSpan ticks, 30
                // microseconds, and the handler stops the timer, so it runs once.
                var timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = new TimeSpan(300);
                timer.Tick +=
                    (s, args) =>
                        {
                            if (this.ResultPager != null)
                            {
                                // First setting of the buttons: exactly 10 items shows Previous,
                                // Next and page text, any other count Previous only; the checks
                                // below may change it.
                                this.ResultPager.DisplayMode =
                                    ((System.Collections.ICollection) this.ItemsSource).Count == 10
                                        ? PagerDisplayModes.Previous | PagerDisplayModes.Next | PagerDisplayModes.Text
                                        : PagerDisplayModes.Previous;
                            }
                            var list = this.ItemsSource as System.Collections.IList;
                            // An empty list ends the search with no results: busy off, no-results
                            // content shown, subscription removed.
                            if (list != null && list.Count == 0)
                            {
                                this.IsBusy = false;
                                this.HasResults = false;

                                if (this.lastSearchText.Contains("??"))
                                {
                                    this.Text = string.Empty;
                                }

                                (this.ItemsSource as INotifyCollectionChanged).CollectionChanged -=
                                    this.OnPopupCollectionChanged;
                            }
                            else if (list != null && this.ResultPager != null)
                            {
                                // Fewer than 10 items is treated as the last page. Example: 7
                                // items on page 0 gives Text only, 7 items on page 2 gives
                                // Previous only, 10 items gives all three.
                                if (list.Count < 10)
                                {
                                    if (this.ResultPager.PageIndex == 0)
                                    {
                                        this.ResultPager.DisplayMode = PagerDisplayModes.Text;
                                    }
                                    else
                                    {
                                        this.ResultPager.DisplayMode = PagerDisplayModes.Previous;
                                    }
                                }
                                else
                                {
                                    this.ResultPager.DisplayMode = PagerDisplayModes.Previous | PagerDisplayModes.Next | PagerDisplayModes.Text;
                                }
                            }

                            timer.Stop();
                        };
                timer.Start();
            }
        }

        #endregion

        // Event Handlers
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Cleared on each Loaded, so the control works again after being re-added to the tree.
            this.hasUnloaded = false;
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.hasUnloaded = true;
        }
    }
}
