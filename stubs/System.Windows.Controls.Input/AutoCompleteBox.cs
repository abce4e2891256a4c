// Stand-in for the Silverlight Toolkit's System.Windows.Controls.AutoCompleteBox: a text box whose typed text
// searches ItemsSource and lists the matches in a drop-down, with the overridable steps the client's AutoCompleteBoxEx
// uses.
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    /// <summary>
    /// Typing at least MinimumPrefixLength characters runs a search: OnPopulating first, then, unless
    /// cancelled, the items of ItemsSource whose text starts with the typed text fill the drop-down and
    /// OnPopulated follows. A cancelled search shows ItemsSource as the caller fills it. Picking an item
    /// sets SelectedItem and the text; closing the drop-down goes through OnDropDownClosing, which can
    /// cancel it.
    /// </summary>
    [TemplatePart(Name = "Text", Type = typeof(TextBox))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "Selector", Type = typeof(ListBox))]
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AutoCompleteBox),
            new PropertyMetadata(string.Empty, (d, e) => ((AutoCompleteBox)d).OnTextChanged((string)e.NewValue)));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), null);

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(AutoCompleteBox),
            new PropertyMetadata(null, (d, e) => ((AutoCompleteBox)d).OnSelectedItemChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox),
            new PropertyMetadata(false, (d, e) => ((AutoCompleteBox)d).OnIsDropDownOpenChanged((bool)e.OldValue, (bool)e.NewValue)));

        public static readonly DependencyProperty MinimumPrefixLengthProperty = DependencyProperty.Register(
            "MinimumPrefixLength", typeof(int), typeof(AutoCompleteBox), new PropertyMetadata(1));

        private TextBox textPart;
        private Popup popupPart;
        private ListBox selectorPart;

        /// <summary>
        /// Set while the control itself changes Text or IsDropDownOpen, so that no search or closing
        /// step runs again.
        /// </summary>
        private bool ignoreTextChange;
        private bool ignoreDropDownChange;

        static AutoCompleteBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteBox), new FrameworkPropertyMetadata(typeof(AutoCompleteBox)));
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)this.GetValue(IsDropDownOpenProperty); }
            set { this.SetValue(IsDropDownOpenProperty, value); }
        }

        public int MinimumPrefixLength
        {
            get { return (int)this.GetValue(MinimumPrefixLengthProperty); }
            set { this.SetValue(MinimumPrefixLengthProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (this.textPart != null)
            {
                this.textPart.TextChanged -= this.OnTextPartChanged;
            }

            if (this.selectorPart != null)
            {
                this.selectorPart.SelectionChanged -= this.OnSelectorSelectionChanged;
                this.selectorPart.PreviewMouseLeftButtonUp -= this.OnSelectorMouseUp;
            }

            base.OnApplyTemplate();

            this.textPart = this.GetTemplateChild("Text") as TextBox;
            this.popupPart = this.GetTemplateChild("Popup") as Popup;
            this.selectorPart = this.GetTemplateChild("Selector") as ListBox;

            if (this.textPart != null)
            {
                this.textPart.Text = this.Text;
                this.textPart.TextChanged += this.OnTextPartChanged;
            }

            if (this.selectorPart != null)
            {
                this.selectorPart.SelectionChanged += this.OnSelectorSelectionChanged;
                this.selectorPart.PreviewMouseLeftButtonUp += this.OnSelectorMouseUp;
            }

            if (this.popupPart != null)
            {
                this.popupPart.IsOpen = this.IsDropDownOpen;
            }
        }

        /// <summary>
        /// Called before a search; setting Cancel stops the filtering of ItemsSource.
        /// </summary>
        protected virtual void OnPopulating(PopulatingEventArgs e)
        {
        }

        /// <summary>
        /// Called after a search that was not cancelled, with the matching items.
        /// </summary>
        protected virtual void OnPopulated(PopulatedEventArgs e)
        {
        }

        /// <summary>
        /// Called after SelectedItem changed; raises Selector.SelectionChanged from this control.
        /// </summary>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Called before the drop-down closes; setting Cancel keeps it open.
        /// </summary>
        protected virtual void OnDropDownClosing(RoutedPropertyChangingEventArgs<bool> e)
        {
        }

        /// <summary>
        /// Focus given to the control goes on to its text box.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (e.OriginalSource == this && this.textPart != null)
            {
                this.textPart.Focus();
            }
        }

        /// <summary>
        /// Escape closes the drop-down; Down and Up move through the listed items.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Only Escape, Down and Up are handled, and only while the drop-down is open. The
            // toolkit's AutoCompleteBox also toggles the drop-down with F4 and commits the
            // highlighted item with Enter.
            if (e.Handled || !this.IsDropDownOpen)
            {
                return;
            }

            if (e.Key == Key.Escape)
            {
                this.IsDropDownOpen = false;
                e.Handled = true;
            }
            else if (this.selectorPart != null && (e.Key == Key.Down || e.Key == Key.Up))
            {
                int index = this.selectorPart.SelectedIndex + (e.Key == Key.Down ? 1 : -1);
                if (index >= -1 && index < this.selectorPart.Items.Count)
                {
                    this.selectorPart.SelectedIndex = index;
                }

                e.Handled = true;
            }
        }

        private void OnTextPartChanged(object sender, TextChangedEventArgs e)
        {
            this.Text = this.textPart.Text;
        }

        private void OnTextChanged(string text)
        {
            if (this.textPart != null && this.textPart.Text != text)
            {
                this.textPart.Text = text;
            }

            if (!this.ignoreTextChange)
            {
                this.Populate(text ?? string.Empty);
            }
        }

        private void Populate(string text)
        {
            if (text.Length < this.MinimumPrefixLength)
            {
                this.IsDropDownOpen = false;
                return;
            }

            var populating = new PopulatingEventArgs(text);
            this.OnPopulating(populating);
            // After a cancelled Populating, the toolkit's AutoCompleteBox waits until the caller
            // calls PopulateComplete. This stub has no PopulateComplete: it hands the selector
            // ItemsSource as it is at this moment, without filtering it and without opening the
            // drop-down.
            if (populating.Cancel)
            {
                if (this.selectorPart != null)
                {
                    this.selectorPart.ItemsSource = this.ItemsSource;
                }

                return;
            }

            var matches = this.ItemsSource == null
                              ? new object[0]
                              : this.ItemsSource.Cast<object>()
                                    .Where(item => item != null && item.ToString().StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
                                    .ToArray();
            if (this.selectorPart != null)
            {
                this.selectorPart.ItemsSource = matches;
            }

            this.OnPopulated(new PopulatedEventArgs(matches));
            this.IsDropDownOpen = matches.Length > 0;
        }

        private void OnSelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (this.selectorPart.SelectedItem != null)
            {
                this.SelectedItem = this.selectorPart.SelectedItem;
            }
        }

        private void OnSelectorMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.selectorPart.SelectedItem != null)
            {
                this.IsDropDownOpen = false;
            }
        }

        private void OnSelectedItemChanged(object oldItem, object newItem)
        {
            if (newItem != null)
            {
                this.ignoreTextChange = true;
                try
                {
                    this.Text = newItem.ToString();
                }
                finally
                {
                    this.ignoreTextChange = false;
                }
            }

            this.OnSelectionChanged(new SelectionChangedEventArgs(
                Selector.SelectionChangedEvent,
                oldItem == null ? new object[0] : new[] { oldItem },
                newItem == null ? new object[0] : new[] { newItem }));
        }

        private void OnIsDropDownOpenChanged(bool wasOpen, bool isOpen)
        {
            if (this.ignoreDropDownChange)
            {
                return;
            }

            if (wasOpen && !isOpen)
            {
                var closing = new RoutedPropertyChangingEventArgs<bool>(true, false);
                this.OnDropDownClosing(closing);
                if (closing.Cancel)
                {
                    this.ignoreDropDownChange = true;
                    try
                    {
                        this.IsDropDownOpen = true;
                    }
                    finally
                    {
                        this.ignoreDropDownChange = false;
                    }

                    return;
                }
            }

            if (this.popupPart != null)
            {
                this.popupPart.IsOpen = isOpen;
            }
        }
    }
}
