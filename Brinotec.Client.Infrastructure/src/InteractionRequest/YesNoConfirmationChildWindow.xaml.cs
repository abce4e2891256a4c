/*
 * Code-behind for the child window that PopupYesNoChildWindowAction builds by default. Its
 * ConfirmationTemplate dependency property is assigned from that action's ContentTemplate and
 * stays null until then.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    public partial class YesNoConfirmationChildWindow
    {
        public YesNoConfirmationChildWindow()
        {
            InitializeComponent();
        }

        public DataTemplate ConfirmationTemplate
        {
            get { return (DataTemplate)GetValue(ConfirmationTemplateProperty); }
            set { SetValue(ConfirmationTemplateProperty, value); }
        }

        public static readonly DependencyProperty ConfirmationTemplateProperty =
            DependencyProperty.Register("ConfirmationTemplate", typeof(DataTemplate),
                                        typeof(YesNoConfirmationChildWindow), null);
    }
}
