/*
 * Provides the code-behind for a MEF-exported edit view whose imported view model becomes its
 * DataContext. Two handlers watch the race and ethnicity item lists, keep only the last row's
 * remove button visible and move focus after an add. The social security number box switches
 * between an editable masked form and the view model's printable form on focus changes, tracked by
 * one shared flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.PatientProfile.Views
{
    [ExportAttribute("PersonalDetailEditView")]
    [PartCreationPolicyAttribute(CreationPolicy.NonShared)]
    public partial class PersonalDetailEditView : UserControl
    {
        /// <summary>
        /// True while the SSN box shows the unmasked printable text; it starts false, so the first
        /// LostFocus swaps in the printable form and the first GotFocus does nothing.
        /// </summary>
        private bool hasUnfocusedText;

        public PersonalDetailEditView()
        {
            this.InitializeComponent();

            ((INotifyCollectionChanged)RaceItemsControl.Items).CollectionChanged += SelectedRaceListCollectionChanged;
            ((INotifyCollectionChanged)EthnicityItemsControl.Items).CollectionChanged += SelectedEthnicityListCollectionChanged;
            hasUnfocusedText  = false;
        }

        private void SelectedRaceListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On add, every remove button is collapsed and only the last one is shown, so just the
            // newest row offers removal.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<Button> removeButtons = RaceItemsControl.ChildrenOfType<Button>().ToList();
                if (removeButtons.Count == 0)
                {
                    return;
                }
                foreach (Button button in removeButtons)
                {
                    button.Visibility = Visibility.Collapsed;
                }

                removeButtons.Last().Visibility = Visibility.Visible;

                List<RadComboBox> comboBoxes = RaceItemsControl.ChildrenOfType<RadComboBox>().ToList();

                // IndexOf the last box equals Count - 1, so with three combo boxes lastIndex is 2
                // and the box at index 1, the one before the newest, gets focus.
                int lastIndex = comboBoxes.IndexOf(comboBoxes.Last());

                comboBoxes[lastIndex - 1].Focus();
            }
            // On remove, buttons already collapsed stay that way, and the button of whichever row
            // is now last is made visible again.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<Button> removeButtons = RaceItemsControl.ChildrenOfType<Button>().ToList();
                if (removeButtons.Count == 0)
                {
                    return;
                }
                removeButtons.Last().Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Applies the same steps as the race handler to the ethnicity list.
        /// </summary>
        private void SelectedEthnicityListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<Button> removeButtons = EthnicityItemsControl.ChildrenOfType<Button>().ToList();
                if (removeButtons.Count == 0)
                {
                    return;
                }
                foreach (Button button in removeButtons)
                {
                    button.Visibility = Visibility.Collapsed;
                }

                removeButtons.Last().Visibility = Visibility.Visible;

                List<RadComboBox> comboBoxes = EthnicityItemsControl.ChildrenOfType<RadComboBox>().ToList();

                int lastIndex = comboBoxes.IndexOf(comboBoxes.Last());

                comboBoxes[lastIndex - 1].Focus();
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<Button> removeButtons = EthnicityItemsControl.ChildrenOfType<Button>().ToList();
                if (removeButtons.Count == 0)
                {
                    return;
                }
                removeButtons.Last().Visibility = Visibility.Visible;
            }
        }

        [Import]
        public PersonalDetailEditViewModel ViewModel
        {
            // The as-cast yields null when DataContext holds another type, and the SSN handlers
            // use this property without checking.
            get { return DataContext as PersonalDetailEditViewModel; }
            set { DataContext = value; }
        }

         private void OnSsnChanged(object sender, RadRoutedEventArgs e)
     {
         RadMaskedTextInput control = (RadMaskedTextInput)sender;
         // A null value leaves SSN unchanged; otherwise it is stored upper-cased and trimmed.
         if (control.Value != null)
         {
             ViewModel.SSN = control.Value.ToString().ToUpper().Trim();
         }
     }

        private void rmtbSocialSecurityNumber_ValueChanging(object sender, Telerik.Windows.Controls.MaskedInput.RadMaskedInputValueChangingEventArgs e)
        {
            // A new value containing a backspace character is marked handled.
            if ((null != e.NewValue) && (e.NewValue.ToString().Contains("\b")))
            {
                e.Handled = true;
            }
        }

        private void rmtbSocialSecurityNumber_GotFocus(object sender, RoutedEventArgs e)
        {
            // Swaps back only while the printable form is showing and the box is enabled, so a
            // disabled box keeps the printable text; the raw SSN is then reloaded under the mask.
            if (hasUnfocusedText && rmtbSocialSecurityNumber.IsEnabled)
            {
                rmtbSocialSecurityNumber.Mask = string.Format("a##-##-####l");
                rmtbSocialSecurityNumber.Value = ViewModel.SSN;
                hasUnfocusedText = false;
            }
        }

        private void rmtbSocialSecurityNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            // The flag stops repeated LostFocus events from swapping again, and clearing the mask
            // first lets the printable text show as it is.
            if (!hasUnfocusedText)
            {
                rmtbSocialSecurityNumber.Mask = "";
                rmtbSocialSecurityNumber.Value = ViewModel.PrintableSsn;
                hasUnfocusedText = true;
            }
        }

        private void acbEmployerSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // Detaching before Focus keeps the GotFocus raised by that call from re-entering this
            // handler, and reattaching afterwards restores it for later focus changes.
            acbEmployerSearch.GotFocus -= acbEmployerSearch_GotFocus;
            acbEmployerSearch.Focus();
            acbEmployerSearch.GotFocus += acbEmployerSearch_GotFocus;            
        }
       
    }
}
