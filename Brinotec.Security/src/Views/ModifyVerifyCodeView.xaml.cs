/*
 * Window for changing a verify code. A new window is made per import, but composition gives each
 * one the shared ModifyVerifyCodeViewModel as its data context.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Brinotec.Security.ViewModels;
using Brinotec.Infrastructure.Constants;

namespace Brinotec.Security.Views
{
    [Export("ModifyVerifyCodeView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ModifyVerifyCodeView : RadWindow
    {
        public ModifyVerifyCodeView()
        {
            InitializeComponent();
        }

        [Import]
        public ModifyVerifyCodeViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
