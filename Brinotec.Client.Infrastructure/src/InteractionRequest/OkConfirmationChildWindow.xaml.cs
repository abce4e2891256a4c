/*
 * Code-behind for the child window that PopupOkChildWindowAction builds when no ChildWindow is set
 * on the action. Its ConfirmationTemplate dependency property is assigned from the action's
 * ContentTemplate and defaults to null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    public partial class OkConfirmationChildWindow
    {
        public OkConfirmationChildWindow()
        {
            InitializeComponent();
        }

        public DataTemplate ConfirmationTemplate
        {
            get { return (DataTemplate) GetValue(ConfirmationTemplateProperty); }
            set { SetValue(ConfirmationTemplateProperty, value); }
        }

        public static readonly DependencyProperty ConfirmationTemplateProperty =
            DependencyProperty.Register("ConfirmationTemplate", typeof (DataTemplate),
                                        typeof (OkConfirmationChildWindow), null);
    }
}
