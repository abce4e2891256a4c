/*
 * Code-behind for a WPF view that MEF creates anew for each import of its export name, with the
 * sort hint ordering it among views in a Prism region; the imported view model becomes the data
 * context.
 */
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("CategoryPriortizingSequenceView")]
    [PartCreationPolicy( CreationPolicy.NonShared )]
    [ViewSortHint("002")]
    public partial class CategoryPriortizingSequenceView : UserControl
    {
        public CategoryPriortizingSequenceView()
        {
            InitializeComponent();
            
        }
        
        /// <summary>
        /// MEF sets this after the constructor, so bindings in the XAML resolve once DataContext is
        /// assigned; it is write-only.
        /// </summary>
        [Import]
        public CategoryPriortizingSequenceViewModel ViewModel
        {
            set { DataContext = value; }
        }

        private void Button_Click( object sender, RoutedEventArgs e )
        {
            
        }
    }
}
