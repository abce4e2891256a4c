/*
 * Code-behind for the login screen. It is exported under the name the security module navigates
 * to. Composition sets the shared LoginViewModel as its data context. When the screen loads inside
 * a browser, the plugin is given keyboard focus.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Util;
using Brinotec.Infrastructure.Constants;
using Brinotec.Security.ViewModels;
using System.Windows.Automation.Peers;
using Brinotec.Client.Infrastructure.Behaviors;
using System.Windows.Browser;

namespace Brinotec.Security.Views
{
    [Export("LoginView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            new EventToCommand();

            InitializeComponent();
        }

        [Import]
        public LoginViewModel ViewModel
        {
            set { DataContext = value; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Out of the browser the window already has focus; in a browser, the plugin needs
            // focus before key presses reach the password boxes.
            if (!Application.Current.IsRunningOutOfBrowser)
            {
                HtmlPage.Plugin.Focus();
            }
        }
    }
}
