/*
 * Incomplete chart view that MEF exports by contract name; its DataContext is whatever view model
 * MEF injects through the import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("AdtIncompleteChartView")]
    public partial class AdtIncompleteChartView : UserControl
    {
        public AdtIncompleteChartView()
        {
            InitializeComponent();
        }

        [Import]
        public AdtIncompleteChartViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
