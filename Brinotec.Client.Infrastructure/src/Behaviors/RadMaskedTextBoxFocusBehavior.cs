/*
 * Swaps a masked text input between two mask-and-value pairs: the Focus pair while the control is
 * focused and enabled, and the Unfocused pair otherwise. Text the user types is captured into
 * FocusText in upper case through ValueChanging. Each handler that writes Mask or Value first
 * unhooks ValueChanging and hooks it back afterwards, so those programmatic writes are not
 * captured as user input. The hasUnfocusedText flag stops focus events from swapping twice in a
 * row, while LayoutUpdated reapplies the pair on every layout pass regardless of the flag.
 */
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;


namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class RadMaskedTextBoxFocusBehavior : Behavior<RadMaskedTextInput>
    {
        /// <summary>
        /// True while the unfocused pair is shown; it starts false, so the first LostFocus always
        /// swaps.
        /// </summary>
        bool hasUnfocusedText;

        /// <summary>
        /// Registered as attached properties, but read and written here as ordinary properties of
        /// the behavior instance.
        /// </summary>
        public static DependencyProperty FocusTextProperty = DependencyProperty.RegisterAttached("FocusText", typeof(string), typeof(RadMaskedTextBoxFocusBehavior), new PropertyMetadata(OnFocusTextChanged));
        public static DependencyProperty FocusMaskProperty = DependencyProperty.RegisterAttached("FocusMask", typeof(string), typeof(RadMaskedTextBoxFocusBehavior), new PropertyMetadata(OnFocusMaskChanged));
        public static DependencyProperty UnfocusedTextProperty = DependencyProperty.RegisterAttached("UnfocusedText", typeof(string), typeof(RadMaskedTextBoxFocusBehavior), new PropertyMetadata(OnUnfocusedTextChanged));
        public static DependencyProperty UnfocusedMaskProperty = DependencyProperty.RegisterAttached("UnfocusedMask", typeof(string), typeof(RadMaskedTextBoxFocusBehavior), new PropertyMetadata(OnUnfocusedMaskChanged));

        /// <summary>
        /// The change callbacks take no action, so a new value reaches the control only at the next
        /// layout pass or focus change.
        /// </summary>
        static void OnFocusTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }


        static void OnFocusMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }


        static void OnUnfocusedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }


        static void OnUnfocusedMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }


        public string FocusText
        {

            get { return (string)GetValue(FocusTextProperty); }
            set { SetValue(FocusTextProperty, value); }
        }


        public string FocusMask
        {

            get { return (string)GetValue(FocusMaskProperty); }
            set { SetValue(FocusMaskProperty, value); }
        }


        public string UnfocusedText
        {

            get { return (string)GetValue(UnfocusedTextProperty); }
            set { SetValue(UnfocusedTextProperty, value); }
        }


        public string UnfocusedMask
        {

            get { return (string)GetValue(UnfocusedMaskProperty); }
            set { SetValue(UnfocusedMaskProperty, value); }
        }


        protected override void OnAttached()
        {

            base.OnAttached();
            AssociatedObject.GotFocus += OnGotFocus;
            AssociatedObject.LostFocus += OnLostFocus;
            AssociatedObject.ValueChanging += OnValueChanging;
            AssociatedObject.LayoutUpdated += OnLayoutUpdated;
        }

        private void OnLayoutUpdated(object sender, System.EventArgs e)
        {
            AssociatedObject.ValueChanging -= OnValueChanging;
            // A control that is focused but disabled still shows the unfocused pair.
            AssociatedObject.Mask = AssociatedObject.IsFocused && AssociatedObject.IsEnabled ? FocusMask : UnfocusedMask;
            AssociatedObject.Value = AssociatedObject.IsFocused && AssociatedObject.IsEnabled ? FocusText : UnfocusedText;
            AssociatedObject.ValueChanging += OnValueChanging;
        }

        protected virtual void OnGotFocus(object sender, RoutedEventArgs e)
        {

            AssociatedObject.ValueChanging -= OnValueChanging;
            // Swaps back only if the unfocused pair is showing, so a repeated GotFocus leaves the
            // current value alone.
            if (hasUnfocusedText)
            {
                AssociatedObject.Mask = FocusMask;
                AssociatedObject.Value = FocusText;
                hasUnfocusedText = false;
            }

            AssociatedObject.ValueChanging += OnValueChanging;
        }


        protected virtual void OnLostFocus(object sender, RoutedEventArgs e)
        {

            AssociatedObject.ValueChanging -= OnValueChanging;
            // Swaps only if the focus pair is showing, so a repeated LostFocus does not overwrite
            // the unfocused value again.
            if (!hasUnfocusedText)
            {
                AssociatedObject.Mask = UnfocusedMask;
                AssociatedObject.Value = UnfocusedText;
                hasUnfocusedText = true;
            }

            AssociatedObject.ValueChanging += OnValueChanging;
        }


        protected virtual void OnValueChanging(object sender, Telerik.Windows.Controls.MaskedInput.RadMaskedInputValueChangingEventArgs e)
        {

            // Typing "ab12" stores "AB12" in FocusText; a null new value stores an empty string.
            FocusText = e.NewValue != null ? e.NewValue.ToString().ToUpper() : string.Empty;
        }

        protected override void OnDetaching()
        {

            // Removes all four handlers added in OnAttached before the base class releases the
            // control.
            AssociatedObject.GotFocus -= OnGotFocus;
            AssociatedObject.LostFocus -= OnLostFocus;
            AssociatedObject.ValueChanging -= OnValueChanging;
            AssociatedObject.LayoutUpdated -= OnLayoutUpdated;
            base.OnDetaching();
        }
    }
}
