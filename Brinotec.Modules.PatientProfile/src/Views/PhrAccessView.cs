/*
 * MEF-exported user control, created anew for each import, that receives its view model by
 * property injection and hands it to XAML through DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("PhrAccessView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PhrAccessView : UserControl
    {
        public PhrAccessView()
        {
            InitializeComponent();
        }

        [Import]
        public PhrAccessViewModel ViewModel
        {
            // Yields null if DataContext is unset or holds any other type.
            get
            {
                return this.DataContext as PhrAccessViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
