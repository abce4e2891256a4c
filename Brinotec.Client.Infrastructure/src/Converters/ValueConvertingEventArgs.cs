/*
 * Holds the four IValueConverter arguments, fixed at construction, plus a settable Result. An
 * event handler can read the inputs of a conversion and supply its output.
 */
using System;
using System.Globalization;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class ValueConvertingEventArgs : EventArgs
    {
        public ValueConvertingEventArgs(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Value = value;
            TargetType = targetType;
            Parameter = parameter;
            Culture = culture;
        }

        public object Value { get; private set; }
        public Type TargetType { get; private set; }
        public object Parameter { get; private set; }
        public CultureInfo Culture { get; private set; }
        public object Result { get; set; }
    }
}
