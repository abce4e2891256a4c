// Stand-in for Prism 4's PopupChildWindowAction: the trigger action that shows a raised interaction request in a ChildWindow
// and calls the request back when the window closes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

[assembly: System.Windows.Markup.XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Interactivity.InteractionRequest")]

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// Invoked with the InteractionRequestedEventArgs of a request's Raised event (e.g. from an EventTrigger on "Raised").
    /// The window is ChildWindow when set, otherwise one built for the notification; its DataContext is the notification.
    /// </summary>
    public class PopupChildWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty ChildWindowProperty =
            DependencyProperty.Register("ChildWindow", typeof(ChildWindow), typeof(PopupChildWindowAction), new PropertyMetadata(null));

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(PopupChildWindowAction), new PropertyMetadata(null));

        public ChildWindow ChildWindow
        {
            get { return (ChildWindow)this.GetValue(ChildWindowProperty); }
            set { this.SetValue(ChildWindowProperty, value); }
        }

        /// <summary>
        /// Template for the notification's Content in the window built by default.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
            set { this.SetValue(ContentTemplateProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            if (args == null)
            {
                return;
            }

            var childWindow = this.GetChildWindow(args.Context);
            System.EventHandler handler = null;
            handler = (o, e) =>
            {
                childWindow.Closed -= handler;
                args.Callback();
            };
            childWindow.Closed += handler;
            childWindow.Show();
        }

        protected virtual ChildWindow GetChildWindow(Notification notification)
        {
            var childWindow = this.ChildWindow ?? NotificationWindows.Create(notification, this.ContentTemplate);
            childWindow.DataContext = notification;
            return childWindow;
        }
    }
}
