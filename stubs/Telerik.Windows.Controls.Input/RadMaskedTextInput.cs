// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Input.dll): masked text input.
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.MaskedInput;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Text box whose Value follows its text. Every edit raises ValueChanging first; a handler that sets
    /// Handled undoes the edit, otherwise Value takes the new text and ValueChanged is raised. The Mask
    /// is kept but not enforced.
    /// </summary>
    public class RadMaskedTextInput : TextBox
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(RadMaskedTextInput), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(RadMaskedTextInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private bool synchronizing;
        private string acceptedText = string.Empty;

        public event EventHandler<RadMaskedInputValueChangingEventArgs> ValueChanging;

        public event RadRoutedEventHandler ValueChanged;

        public string Mask
        {
            get { return (string)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }

        public object Value
        {
            get { return this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (this.synchronizing)
            {
                return;
            }

            var changing = new RadMaskedInputValueChangingEventArgs(this.Text);
            var handler = this.ValueChanging;
            if (handler != null)
            {
                handler(this, changing);
            }

            this.synchronizing = true;
            try
            {
                if (changing.Handled)
                {
                    this.Text = this.acceptedText;
                }
                else
                {
                    this.Value = string.IsNullOrEmpty(this.Text) ? null : this.Text;
                }
            }
            finally
            {
                this.synchronizing = false;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (RadMaskedTextInput)d;
            string text = e.NewValue == null ? string.Empty : e.NewValue.ToString();
            input.acceptedText = text;
            if (!input.synchronizing)
            {
                input.synchronizing = true;
                try
                {
                    input.Text = text;
                }
                finally
                {
                    input.synchronizing = false;
                }
            }

            var handler = input.ValueChanged;
            if (handler != null)
            {
                handler(input, new RadRoutedEventArgs());
            }
        }
    }
}

namespace Telerik.Windows.Controls.MaskedInput
{
    /// <summary>
    /// The value a masked input is about to take; setting Handled rejects it.
    /// </summary>
    public class RadMaskedInputValueChangingEventArgs : RadRoutedEventArgs
    {
        public RadMaskedInputValueChangingEventArgs(object newValue)
        {
            this.NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }
}
