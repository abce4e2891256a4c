/*
 * Turns value conversion into events. Each direction builds a ValueConvertingEventArgs from the
 * binding's arguments and raises Converting or ConvertingBack. It then returns whatever the
 * handlers left in the args' Result. In a design tool both directions return null without raising
 * anything.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class DelegatedValueConverter : IValueConverter
    {
        public event EventHandler<ValueConvertingEventArgs> Converting;

        public event EventHandler<ValueConvertingEventArgs> ConvertingBack;
       
              
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.IsInDesignTool)
                return null;

            // Copying the event into a local before the null test means the delegate that was
            // checked is the one that gets invoked.
            EventHandler<ValueConvertingEventArgs> handler = Converting;

            // A binding with no subscriber fails with InvalidOperationException instead of
            // silently returning a default.
            if (handler == null)
                throw new InvalidOperationException("Subscription to 'Converting' is required.");

            var e = new ValueConvertingEventArgs(value, targetType, parameter, culture);
            
            // With several subscribers, all run in subscription order, and the last one to set
            // Result decides the returned value.
            handler(this, e);
            
            return e.Result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DesignerProperties.IsInDesignTool)
                return null;

            EventHandler<ValueConvertingEventArgs> handler = ConvertingBack;
            
            if (handler == null)
                throw new InvalidOperationException("Subscription to 'ConvertingBack' is required.");

            var e = new ValueConvertingEventArgs(value, targetType, parameter, culture);
            
            handler(this, e);
            
            return e.Result;
        }
    }
}
