/*
 * Room-scheduling screen holding five Telerik schedule views, one per slot length, all sharing one
 * injected view model. Each view's visibility is bound to the resource count of its own resource
 * type through the app's VisibilityConverter. The built-in appointment and confirmation dialogs
 * are cancelled, and every schedule has its selection trimmed to a single appointment. A wrap
 * panel switches orientation to match its shape.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Controls;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;
using Brinotec.Common.Models;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows;
using System.Windows.Data;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// This user control allows room scheduling
    /// </summary>
    [Export("ResourceScheduleView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ResourceScheduleView
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ResourceScheduleView()
        {
            InitializeComponent();
            // Each schedule gets its own handler; all five apply the same single-selection rule to
            // their own control.
            TenMinuteSchedule.AppointmentSelectionChanged += TenOnSelectedAppointmentChanged;
            FifteenMinuteSchedule.AppointmentSelectionChanged += FifteenOnSelectedAppointmentChanged;
            TwentyMinuteSchedule.AppointmentSelectionChanged += TwentyOnSelectedAppointmentChanged;
            ThirtyMinuteSchedule.AppointmentSelectionChanged += ThirtyOnSelectedAppointmentChanged;
            SixtyMinuteSchedule.AppointmentSelectionChanged += SixtyOnSelectedAppointmentChanged;
        }

        [Import]
        public ResourceScheduleViewModel ViewModel
        {
            // Hard cast: throws InvalidCastException if DataContext holds another type, and
            // returns null when it is unset.
            get { return (ResourceScheduleViewModel)DataContext; }
            set { DataContext = value;  }  
        }

        /// <summary>
        /// The two checks run independently; any other dialog type passes through with Cancel
        /// unchanged.
        /// </summary>
        private void OnSchedulingControlShowDialog(object sender, ShowDialogEventArgs e)
        {
            // Prevent opening of appointment dialog.
            if (e.DialogViewModel is AppointmentDialogViewModel)
            {
                e.Cancel = true;
            }

            // Prevent opening of "Are you sure..." confirmation dialog.
            if (e.DialogViewModel is ConfirmDialogViewModel)
            {
                e.Cancel = true;
            }
        }

        private void TenMinuteScheduleLoaded(object sender, RoutedEventArgs e)
        {
            // Although this is the ten-minute control's Loaded handler, it binds all five controls
            // against the inherited DataContext; if the "VisibilityConverter" resource is absent,
            // the as-cast leaves the converter null.
            TenMinuteSchedule.SetBinding(VisibilityProperty, new Binding("TenMinuteResourceType.Resources.Count") { Converter = Application.Current.Resources["VisibilityConverter"] as IValueConverter });
            FifteenMinuteSchedule.SetBinding(VisibilityProperty, new Binding("FifteenMinuteResourceType.Resources.Count") { Converter = Application.Current.Resources["VisibilityConverter"] as IValueConverter });
            TwentyMinuteSchedule.SetBinding(VisibilityProperty, new Binding("TwentyMinuteResourceType.Resources.Count") { Converter = Application.Current.Resources["VisibilityConverter"] as IValueConverter });
            ThirtyMinuteSchedule.SetBinding(VisibilityProperty, new Binding("ThirtyMinuteResourceType.Resources.Count") { Converter = Application.Current.Resources["VisibilityConverter"] as IValueConverter });
            SixtyMinuteSchedule.SetBinding(VisibilityProperty, new Binding("SixtyMinuteResourceType.Resources.Count") { Converter = Application.Current.Resources["VisibilityConverter"] as IValueConverter });
        }

        private void TenOnSelectedAppointmentChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only additions trigger the trim, so a change that only removes appointments, such as
            // one the trim below might raise, falls through here.
            if (e.AddedItems.Count > 0)
            {
                // Drops every selected appointment except SelectedAppointment; if three are
                // selected, two are removed and one remains.
                TenMinuteSchedule.SelectedAppointments.RemoveAll(x => x != TenMinuteSchedule.SelectedAppointment);
            }
        }

        /// <summary>
        /// Same single-selection rule as above for the fifteen-minute control; the twenty, thirty
        /// and sixty handlers below repeat it for theirs.
        /// </summary>
        private void FifteenOnSelectedAppointmentChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                FifteenMinuteSchedule.SelectedAppointments.RemoveAll(x => x != FifteenMinuteSchedule.SelectedAppointment);
            }
        }
        
        private void TwentyOnSelectedAppointmentChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                TwentyMinuteSchedule.SelectedAppointments.RemoveAll(x => x != TwentyMinuteSchedule.SelectedAppointment);
            }
        }

        private void ThirtyOnSelectedAppointmentChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ThirtyMinuteSchedule.SelectedAppointments.RemoveAll(x => x != ThirtyMinuteSchedule.SelectedAppointment);
            }
        }

        private void SixtyOnSelectedAppointmentChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                SixtyMinuteSchedule.SelectedAppointments.RemoveAll(x => x != SixtyMinuteSchedule.SelectedAppointment);
            }
        }

        private void RadWrapPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var panel = sender as RadWrapPanel;

            if (panel != null)
            {
                // Compares the rendered size; a square panel such as 600x600 is not taller than
                // wide, so it gets horizontal layout.
                if (panel.ActualHeight > panel.ActualWidth)
                {
                    //the layout is portrait
                    panel.Orientation = System.Windows.Controls.Orientation.Vertical;
                }
                else
                {
                    //the layout is landscape
                    panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                }
            }
        }

    }
}
