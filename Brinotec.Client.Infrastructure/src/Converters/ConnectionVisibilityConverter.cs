/*
 * Maps a SignalConnectionState to the visibility of one of three connection indicators. The
 * binding's converter parameter picks the indicator: "Ok", "Slow" or "Broken". For Connected,
 * ConnectionSlow and Disconnected, exactly one of those three parameters yields Visible, so three
 * elements bound to the same state show one indicator at a time. None, any other state, a value
 * that is not a state, or any other parameter falls through to Collapsed. ConvertBack hands the
 * value back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Client.Infrastructure.Converters
{
    public class ConnectionVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SignalConnectionState)
            {
                SignalConnectionState state = (SignalConnectionState)value;
                // The parameter text is compared case-sensitively, so "ok" matches none of the
                // branches. Example: state ConnectionSlow with parameter "Slow" returns Visible,
                // and the same state with "Ok" returns Collapsed.
                string param = parameter.ToString();
                if (param == "Ok")
                {
                    switch (state)
                    {
                        // None breaks out instead of returning, so the later if-blocks are still
                        // tested, also match nothing, and the call ends at the Collapsed fallback.
                        case SignalConnectionState.None: break;
                        case SignalConnectionState.Connected: return Visibility.Visible;
                        case SignalConnectionState.Disconnected: return Visibility.Collapsed;
                        case SignalConnectionState.ConnectionSlow: return Visibility.Collapsed;
                        default: break;
                    }
                }
                if (param == "Slow")
                {
                    switch (state)
                    {
                        case SignalConnectionState.None: break;
                        case SignalConnectionState.Connected: return Visibility.Collapsed;
                        case SignalConnectionState.Disconnected: return Visibility.Collapsed;
                        case SignalConnectionState.ConnectionSlow: return Visibility.Visible;
                        default: break;
                    }
                }
                if (param == "Broken")
                {
                    switch (state)
                    {
                        case SignalConnectionState.None: break;
                        case SignalConnectionState.Connected: return Visibility.Collapsed;
                        case SignalConnectionState.Disconnected: return Visibility.Visible;
                        case SignalConnectionState.ConnectionSlow: return Visibility.Collapsed;
                        default: break;
                    }
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
