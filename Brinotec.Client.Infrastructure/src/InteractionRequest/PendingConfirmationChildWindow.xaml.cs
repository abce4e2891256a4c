/*
 * Code-behind for the child window that PopupPendingChildWindowAction builds by default. The CLR
 * property PendingConfirmationTemplate stores into a dependency property registered under the name
 * ConfirmationTemplate, which defaults to null. The action assigns it from its ContentTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    public partial class PendingConfirmationChildWindow
    {
        public PendingConfirmationChildWindow()
        {
            InitializeComponent();
        }

        public DataTemplate PendingConfirmationTemplate
        {
            get { return (DataTemplate) GetValue(ConfirmationTemplateProperty); }
            set { SetValue(ConfirmationTemplateProperty, value); }
        }

        public static readonly DependencyProperty ConfirmationTemplateProperty =
            DependencyProperty.Register("ConfirmationTemplate", typeof (DataTemplate),
                                        typeof (PendingConfirmationChildWindow), null);
    }
}
