/*
 * Window for VerifyESignature. Each import makes a new window and, through NonShared creation, a
 * new view model that composition sets as its data context.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Brinotec.Security.ViewModels;
using Brinotec.Infrastructure.Constants;

namespace Brinotec.Security.Views
{
    [Export("VerifyESignatureView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class VerifyESignatureView : RadWindow
    {
        public VerifyESignatureView()
        {
            InitializeComponent();
        }

        [Import]
        public VerifyESignatureViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
