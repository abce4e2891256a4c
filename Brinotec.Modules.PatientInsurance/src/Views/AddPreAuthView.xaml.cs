/*
 * Code-behind for the add-pre-auth control, which MEF exports under the contract "AddPreAuthView"
 * and creates fresh for each import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("AddPreAuthView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddPreAuthView : UserControl
    {
        public AddPreAuthView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after construction, and the view model becomes the DataContext for the
        /// XAML bindings.
        /// </summary>
        [Import]
        public AddPreAuthViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
