/*
 * Code-behind for a MEF-exported user control, with a new instance made for each import, whose
 * DataContext is the injected DeathInfoEditViewModel. When its Telerik selection is cleared, it
 * also clears the view model's death time and cuts the time of day from the date of death.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("DeathInfoEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DeathInfoEditView : UserControl
    {
        public DeathInfoEditView()
        {
            InitializeComponent();
        }

        [Import]
        public DeathInfoEditViewModel ViewModel
        {
            get
            {
                // Yields null if the DataContext is not a DeathInfoEditViewModel.
                return DataContext as DeathInfoEditViewModel;
            }
            set
            {
                DataContext = value;
            }
        }


        private void Clock_SelectionChanged_1(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a change that adds no item is handled; choosing a new item does nothing here.
            if (e.AddedItems.Count == 0)
            {

                ViewModel.DeathTime = null;

                // Keeps year, month and day and zeroes the clock, so day 5 at 14:30 becomes day 5
                // at 00:00; a null date stays null.
                if (ViewModel.DateOfDeath != null)
                    ViewModel.DateOfDeath = new DateTime(ViewModel.DateOfDeath.Value.Year, ViewModel.DateOfDeath.Value.Month, ViewModel.DateOfDeath.Value.Day, 0, 0, 0);                                               
            }
        }
    }
}
