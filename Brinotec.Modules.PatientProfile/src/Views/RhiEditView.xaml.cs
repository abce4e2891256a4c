/*
 * An RHI edit view that MEF creates anew for each import, with the injected RhiEditViewModel
 * becoming its DataContext through a write-only property.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("RhiEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RhiEditView : UserControl
    {
        public RhiEditView()
        {
            this.InitializeComponent();
        }

        [Import]
        public RhiEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
