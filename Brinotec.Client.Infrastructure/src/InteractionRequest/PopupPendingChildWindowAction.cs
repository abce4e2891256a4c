/*
 * Shows PendingConfirmation notifications in the set ChildWindow or a new
 * PendingConfirmationChildWindow, with the notification as DataContext. A plain Confirmation falls
 * through to the base PopupChildWindowAction and appears in a ConfirmationWindow. Other
 * notifications go on to Prism.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    //http://compositewpf.codeplex.com/discussions/247904
    public class PopupPendingChildWindowAction : PopupChildWindowAction
    {
        protected override ChildWindow GetChildWindow(Notification notification)
        {
            if (notification != null && notification is PendingConfirmation)
            {
                var localChildWindow = ChildWindow ?? CreateDefaultWindow(notification);
                localChildWindow.DataContext = notification as PendingConfirmation;
                return localChildWindow;
            }
            return base.GetChildWindow(notification);
        }

        private ChildWindow CreateDefaultWindow(Notification notification)
        {
            return new PendingConfirmationChildWindow()
            {
                PendingConfirmationTemplate = ContentTemplate
            };
        }
    }
}
