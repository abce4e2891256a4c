/*
 * Gives a control keyboard focus once it is shown, driven by the InitialFocus attached property.
 * When the property turns true, the change callback focuses the browser plugin if the application
 * runs in the browser. It then applies the control's template and posts Focus to the dispatcher,
 * so the call runs after the current work. SetInitialFocus also registers a one-time Loaded
 * handler that repeats the same steps once the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Interactivity;


namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class DefaultFocusBehavior : Behavior<Control>
    {
        public static readonly DependencyProperty InitialFocusProperty =
            DependencyProperty.RegisterAttached("InitialFocus", typeof(bool), typeof(DefaultFocusBehavior),
                                                new PropertyMetadata(false, OnInitialFocusChanged));

        private static void OnInitialFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Control;

            // The null check guards the unboxing; a change to false does nothing.
            if (e.NewValue != null && control != null && (bool)e.NewValue)
            {
                if (!Application.Current.IsRunningOutOfBrowser)
                {
                    HtmlPage.Plugin.Focus();
                }

                control.ApplyTemplate();
                control.Dispatcher.BeginInvoke(() => { control.Focus(); });
            }
        }

        public static void SetInitialFocus(Control element, bool value)
        {

            if (element != null && value)
            {
                // Declared as null first so the anonymous method can refer to itself and unhook
                // after its first run.
                RoutedEventHandler loadedEventHandler = null;
                loadedEventHandler = delegate 
                    {
                        if (!Application.Current.IsRunningOutOfBrowser)
                        {
                            HtmlPage.Plugin.Focus();
                        }
                        element.Loaded -= loadedEventHandler;
                        element.ApplyTemplate();
                        element.Dispatcher.BeginInvoke(() => element.Focus());
                    };
                element.Loaded += loadedEventHandler;
            }
            element.SetValue(InitialFocusProperty, value);
        }

        public static bool GetInitialFocus(Control element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Unset elements read the registered default, false.
            return (bool)element.GetValue(InitialFocusProperty);
        }
    }

}
