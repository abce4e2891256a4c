/*
 * Code-behind for the patient banner, created anew for each import. Opening either of its two
 * context menus runs the matching view model command with a null parameter.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Telerik.Windows;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("PatientBannerView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientBannerView : UserControl
    {
        public PatientBannerView()
        {
            InitializeComponent();
        }

        [Import]
        public PatientBannerViewModel ViewModel
        {
            // Returns null when the DataContext is not a banner view model, and in that case both
            // menu handlers do nothing.
            get { return DataContext as PatientBannerViewModel; }
            set
            {
                DataContext = value;
            }
        }
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.PrfMenuOpeningCommand.Execute(null);
            }
        }

        private void RadContextMenuEligibilities_OnOpening(object sender, RadRoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ViewEligibilitiesCommand.Execute(null);
            }
        }
    }
}
