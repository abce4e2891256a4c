/*
 * Code-behind for the child window that PopupChildWindowAction creates by default. It exposes a
 * ConfirmationTemplate dependency property, which the action fills from its ContentTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Client.Infrastructure.InteractionRequest
{
    public partial class ConfirmationWindow
    {
        public ConfirmationWindow()
        {
            InitializeComponent();
        }

        public DataTemplate ConfirmationTemplate
        {
            get { return (DataTemplate) GetValue(ConfirmationTemplateProperty); }
            set { SetValue(ConfirmationTemplateProperty, value); }
        }

        /// <summary>
        /// Registered with null metadata, so the template stays null until it is set.
        /// </summary>
        public static readonly DependencyProperty ConfirmationTemplateProperty =
            DependencyProperty.Register("ConfirmationTemplate", typeof (DataTemplate),
                                        typeof (ConfirmationWindow), null);
    }
}
