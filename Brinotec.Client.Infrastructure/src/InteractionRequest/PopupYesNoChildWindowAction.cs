/*
 * Shows Confirmation notifications in the action's ChildWindow if one is set, or else in a new
 * YesNoConfirmationChildWindow, with the notification as DataContext. Any other notification goes
 * to this namespace's PopupChildWindowAction and then on to Prism.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    //http://compositewpf.codeplex.com/discussions/247904
    public class PopupYesNoChildWindowAction : PopupChildWindowAction
    {
        protected override ChildWindow GetChildWindow(Notification notification)
        {
            if (notification != null && notification is Confirmation)
            {
                var localChildWindow = ChildWindow ?? CreateDefaultWindow(notification);
                localChildWindow.DataContext = notification as Confirmation;
                return localChildWindow;
            }
            return base.GetChildWindow(notification);
        }

        private ChildWindow CreateDefaultWindow(Notification notification)
        {
            return new YesNoConfirmationChildWindow
            {
                ConfirmationTemplate = ContentTemplate
            };
        }
    }
}
