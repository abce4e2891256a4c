/*
 * Code-behind for a patient registration form that keeps the add buttons of two repeating lists,
 * race and ethnicity, in step with their items. The constructor subscribes to CollectionChanged on
 * each ItemsControl's Items. After a removal every button is collapsed, only the last one in the
 * visual tree is shown again, and focus moves to the combo box before the last. The imported view
 * model becomes the DataContext, a size handler stretches a duplicate-patient popup grid over the
 * layout root, and two masked inputs screen out values containing a backspace character.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.MaskedInput;
using Brinotec.Modules.PatientProfile.ViewModels;
namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("RegisterPatientView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RegisterPatientView : UserControl
    {
        public RegisterPatientView()
        {
            // This must run first because RaceItemsControl and EthnicityItemsControl are assigned
            // by InitializeComponent, so subscribing earlier would dereference null.
            this.InitializeComponent();
            ((INotifyCollectionChanged)RaceItemsControl.Items).CollectionChanged += SelectedRaceListCollectionChanged;
            ((INotifyCollectionChanged)EthnicityItemsControl.Items).CollectionChanged += SelectedEthnicityListCollectionChanged;
        }

        /// <summary>
        /// Acts only on Remove and Add, so Replace, Move and Reset change nothing. Buttons and
        /// combo boxes are found by walking RaceItemsControl's visual children, so they are the
        /// generated controls rather than the bound items.
        /// </summary>
        private void SelectedRaceListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var addButtonCollection = RaceItemsControl.ChildrenOfType<Button>().ToList();

                // Returning here also stops Last() from throwing on an empty list.
                if (addButtonCollection.Count == 0)
                    return;

                foreach (var i in addButtonCollection)
                    i.Visibility = Visibility.Collapsed;

                addButtonCollection.Last().Visibility = Visibility.Visible;
                // The last element's index is Count - 1. With three combo boxes the index is 2 and
                // the second one gets focus; with one the index is 0 and focus stays where it was.
                var existingContols = RaceItemsControl.ChildrenOfType<RadComboBox>().ToList();
                var index = existingContols.IndexOf(existingContols.Last());
                // Focuses the combo box just before the last one, when there are at least two combo
                // boxes.
                if (index > 0)
                    existingContols[index - 1].Focus();
            }
            // Only the last button is made visible, and buttons before it keep whatever visibility
            // they already had.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var addButtonCollection = RaceItemsControl.ChildrenOfType<Button>().ToList();

                if (addButtonCollection.Count == 0)
                    return;

                addButtonCollection.Last().Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirrors the race handler for the ethnicity list, focusing the previous combo box after a
        /// removal only when there are at least two.
        /// </summary>
        private void SelectedEthnicityListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var addButtonCollection = EthnicityItemsControl.ChildrenOfType<Button>().ToList();

                if (addButtonCollection.Count == 0)
                    return;

                foreach (var i in addButtonCollection)
                    i.Visibility = Visibility.Collapsed;

                addButtonCollection.Last().Visibility = Visibility.Visible;
                var existingContols = EthnicityItemsControl.ChildrenOfType<RadComboBox>().ToList();
                var index = existingContols.IndexOf(existingContols.Last());
                if (index > 0)
                    existingContols[index - 1].Focus();
            }
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var addButtonCollection = EthnicityItemsControl.ChildrenOfType<Button>().ToList();

                if (addButtonCollection.Count == 0)
                    return;

                addButtonCollection.Last().Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// This is a write-only MEF import, so the view model is reachable only through
        /// DataContext.
        /// </summary>
        [Import]
        public RegisterPatientViewModel ViewModel
        {
            set { DataContext = value; }
        }

        private void OnLayoutRootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips empty sizes and any change from or to 0 by 0. The first pass from 0x0 to
            // 800x600 is one such change, so it leaves the popup grid unsized.
            if ((e.NewSize.IsEmpty) || (e.PreviousSize.IsEmpty))
                return;

            if ((e.PreviousSize.Height == 0 && e.PreviousSize.Width == 0) || (e.NewSize.Width == 0 && e.NewSize.Height == 0))
                return;

            // Gives the popup grid the root's full size and forces an immediate layout pass so the
            // new size takes effect at once.
            grdLayoutRootDuplicatePatientPopup.Width = e.NewSize.Width;
            grdLayoutRootDuplicatePatientPopup.Height = e.NewSize.Height;
            grdLayoutRootDuplicatePatientPopup.UpdateLayout();
        }

        /// <summary>
        /// "\b" is the backspace character, and any new value whose text holds one is marked
        /// handled. A null value skips the check.
        /// </summary>
        private void rmtbSocialSecurityNumber_ValueChanging(object sender, RadMaskedInputValueChangingEventArgs e)
        {
            if (e.NewValue != null)
                if (e.NewValue.ToString().Contains("\b"))
                    e.Handled = true;
        }

        private void rmtbZipCode_ValueChanging(object sender, RadMaskedInputValueChangingEventArgs e)
        {
            if (e.NewValue != null)
                if (e.NewValue.ToString().Contains("\b"))
                    e.Handled = true;
        }

    }
}
