/*
 * Lets MEF build this view under the string contract AddAdvanceDirectiveView, creating a new
 * instance for each request and injecting its view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for AddAdvanceDirectiveView.xaml
    /// </summary>
    [Export("AddAdvanceDirectiveView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddAdvanceDirectiveView
    {
        public AddAdvanceDirectiveView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// This import is set-only and MEF sets it after the constructor, so the bindings have no
        /// view model until composition finishes.
        /// </summary>
        [Import]
        public AddAdvanceDirectiveViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
