/*
 * Each request for this MEF-exported control gets a new instance, and its imported view model
 * becomes the binding context.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("SogiEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SogiEditView : UserControl
    {
        public SogiEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF assigns this after the constructor, so the XAML loaded by InitializeComponent binds
        /// to it.
        /// </summary>
        [Import]
        public SogiEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
