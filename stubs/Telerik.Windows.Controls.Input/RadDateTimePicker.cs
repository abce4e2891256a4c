// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.Input.dll): date and time picker.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public enum InputMode
    {
        DateTimePicker,
        DatePicker,
        TimePicker
    }

    /// <summary>
    /// Date picker with an input mode and a SelectedValue that follows SelectedDate. Typed text that the
    /// picker cannot read itself is handed to ParseDateTimeValue; a handler that reports success sets the
    /// selected value.
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty InputModeProperty = DependencyProperty.Register(
            "InputMode", typeof(InputMode), typeof(RadDateTimePicker), new PropertyMetadata(InputMode.DateTimePicker));

        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public RadDateTimePicker()
        {
            this.DateValidationError += this.OnDateValidationError;
        }

        public event EventHandler<ParseDateTimeEventArgs> ParseDateTimeValue;

        public InputMode InputMode
        {
            get { return (InputMode)this.GetValue(InputModeProperty); }
            set { this.SetValue(InputModeProperty, value); }
        }

        public DateTime? SelectedValue
        {
            get { return (DateTime?)this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// Culture is stored but never read by this stub, while Telerik's picker formats and parses
        /// its text with it.
        /// </summary>
        public CultureInfo Culture { get; set; }

        protected override void OnSelectedDateChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (this.SelectedValue != this.SelectedDate)
            {
                this.SelectedValue = this.SelectedDate;
            }
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            var value = (DateTime?)e.NewValue;
            // Only DatePicker mode changes the value, by dropping the time. This stub has no clock
            // part, so the TimePicker and DateTimePicker modes pass the value through unchanged.
            picker.SelectedDate = value.HasValue && picker.InputMode == InputMode.DatePicker ? value.Value.Date : value;
        }

        private void OnDateValidationError(object sender, DatePickerDateValidationErrorEventArgs e)
        {
            var args = new ParseDateTimeEventArgs(e.Text);
            var handler = this.ParseDateTimeValue;
            if (handler != null)
            {
                handler(this, args);
            }

            if (args.IsParsingSuccessful)
            {
                e.ThrowException = false;
                this.SelectedValue = args.Result;
            }
        }
    }

    /// <summary>
    /// Text typed into a picker; a handler sets IsParsingSuccessful and Result.
    /// </summary>
    public class ParseDateTimeEventArgs : EventArgs
    {
        public ParseDateTimeEventArgs(string textToParse)
        {
            this.TextToParse = textToParse;
        }

        public string TextToParse { get; private set; }

        public bool IsParsingSuccessful { get; set; }

        public DateTime? Result { get; set; }
    }
}
