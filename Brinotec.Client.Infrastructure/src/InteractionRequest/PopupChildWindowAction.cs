/*
 * Extends Prism's popup action so that any Confirmation notification is shown in a window that has
 * the Confirmation as its DataContext. All other notifications go to Prism's default handling. The
 * Ok, Pending and YesNo actions in this namespace inherit from this class.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    //http://compositewpf.codeplex.com/discussions/247904
    public class PopupChildWindowAction : Microsoft.Practices.Prism.Interactivity.InteractionRequest.PopupChildWindowAction
    {
        protected override ChildWindow GetChildWindow(Notification notification)
        {
            if (notification != null && notification is Confirmation)
            {
                // A window set on the action's ChildWindow property is reused; otherwise a new
                // ConfirmationWindow is created on each call.
                var localChildWindow = ChildWindow ?? CreateDefaultWindow(notification);
                localChildWindow.DataContext = notification as Confirmation;
                return localChildWindow;
            }
            return base.GetChildWindow(notification);
        }

        private ChildWindow CreateDefaultWindow(Notification notification)
        {
            return new ConfirmationWindow
            {
                ConfirmationTemplate = ContentTemplate
            };
        }
    }
}
