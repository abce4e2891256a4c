// Stand-in for the default windows of Prism 4's interactivity assembly: a plain ChildWindow showing a notification.
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Microsoft.Practices.Prism.Interactivity
{
    internal static class NotificationWindows
    {
        /// <summary>
        /// A window titled with the notification's Title that shows its Content through the template, with an OK button
        /// that closes it (and, for a confirmation, sets Confirmed).
        /// </summary>
        public static ChildWindow Create(Notification notification, DataTemplate contentTemplate)
        {
            var window = new ChildWindow { Title = notification.Title };
            var ok = new Button { Content = "OK", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0), IsDefault = true };
            ok.Click += (s, e) =>
            {
                var confirmation = notification as Confirmation;
                if (confirmation != null)
                {
                    confirmation.Confirmed = true;
                }

                window.Close();
            };

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new ContentControl { Content = notification.Content, ContentTemplate = contentTemplate });
            panel.Children.Add(ok);
            window.Content = panel;
            return window;
        }
    }
}
