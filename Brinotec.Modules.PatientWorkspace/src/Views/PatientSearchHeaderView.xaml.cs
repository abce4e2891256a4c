/*
 * Code-behind for the patient search header, created anew for each import. It clears its search
 * box's last search text whenever the view model asks it to.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("PatientSearchHeaderView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientSearchHeaderView : UserControl
    {
        public PatientSearchHeaderView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientSearchHeaderViewModel ViewModel
        {
            set
            {
                DataContext = value;
                // The handler is attached to the view model passed in, which lets the view model
                // reset text that lives only in the control.
                value.RequestClearLastSearch += PatientSearchHeaderView_RequestClearLastSearch;
            }
        }

        void PatientSearchHeaderView_RequestClearLastSearch(object sender, System.EventArgs e)
        {
            PatientSearchHeader.ResetLastSearchText();
        }
    }
}
