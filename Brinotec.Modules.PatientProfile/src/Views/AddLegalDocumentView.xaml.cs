/*
 * MEF creates a new instance of this view for each request made under the contract
 * AddLegalDocumentView.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for AddLegalDocumentView.xaml
    /// </summary>
    [Export("AddLegalDocumentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddLegalDocumentView
    {
        /// <summary>
        /// InitializeComponent loads the XAML, but the DataContext is set only later, when MEF
        /// satisfies the ViewModel import.
        /// </summary>
        public AddLegalDocumentView()
        {
            InitializeComponent();
        }
        [Import]
        public AddLegalDocumentViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
