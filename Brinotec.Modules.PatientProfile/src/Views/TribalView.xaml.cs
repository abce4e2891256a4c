/*
 * A tribal view exported to MEF as a non-shared part, with its imported view model as its
 * DataContext. Prism's ViewSortHint of "003" orders it among views in the same region by comparing
 * hint strings.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("TribalView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("003")]
    public partial class TribalView : UserControl
    {
        public TribalView()
        {
            this.InitializeComponent();
        }

        [Import]
        public TribalViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
