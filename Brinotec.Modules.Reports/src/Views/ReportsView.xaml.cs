/*
 * Shows the report list bound to the shared ReportsViewModel and groups its entries under headers
 * taken from each item's nested Section.Name property path.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Data;
using Brinotec.Modules.Reports.ViewModels;

namespace Brinotec.Modules.Reports.Views
{
    [Export("ReportsView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ReportsView : UserControl
    {
        public ReportsView()
        {
            InitializeComponent();

            PropertyGroupDescription pgd = new PropertyGroupDescription("Section.Name");
            this.InnerList.GroupDescriptions.Add(pgd);
        }

        [Import]
        public ReportsViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
