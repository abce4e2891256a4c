/*
 * View exported as AliasLegalNamesView, one instance per request, and bound to the imported view
 * model. Prism orders it among the views in its region by the sort hint 004. Prism compares sort
 * hints as strings, so the zero padding keeps 004 ahead of a hint such as 010.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for AliasLegalNamesView.xaml
    /// </summary>
    [Export("AliasLegalNamesView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("004")]
    public partial class AliasLegalNamesView : UserControl
    {
        public AliasLegalNamesView()
        {
            InitializeComponent();
        }
        [Import]
        public AliasLegalNamesViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
