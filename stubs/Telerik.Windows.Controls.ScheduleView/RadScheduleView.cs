// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.ScheduleView.dll): schedule view.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The schedule control: holds the appointments, resource types, groupings and special slots it is
    /// given, the current date, the selected slot and the selected appointments. Selecting an appointment
    /// raises AppointmentSelectionChanged. It draws nothing and opens no dialogs of its own.
    /// </summary>
    public class RadScheduleView : Control
    {
        public static readonly DependencyProperty AppointmentsSourceProperty = DependencyProperty.Register(
            "AppointmentsSource", typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly DependencyProperty ResourceTypesSourceProperty = DependencyProperty.Register(
            "ResourceTypesSource", typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly DependencyProperty GroupDescriptionsSourceProperty = DependencyProperty.Register(
            "GroupDescriptionsSource", typeof(GroupDescriptionCollection), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly DependencyProperty SpecialSlotsSourceProperty = DependencyProperty.Register(
            "SpecialSlotsSource", typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register(
            "CurrentDate", typeof(DateTime), typeof(RadScheduleView), new PropertyMetadata(DateTime.Today));

        public static readonly DependencyProperty SelectedSlotProperty = DependencyProperty.Register(
            "SelectedSlot", typeof(Slot), typeof(RadScheduleView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedAppointmentProperty = DependencyProperty.Register(
            "SelectedAppointment", typeof(IAppointment), typeof(RadScheduleView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedAppointmentChanged));

        public static readonly DependencyProperty ActiveViewDefinitionProperty = DependencyProperty.Register(
            "ActiveViewDefinition", typeof(ViewDefinitionBase), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly RoutedEvent AppointmentSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "AppointmentSelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadScheduleView));

        private readonly ObservableCollection<IAppointment> selectedAppointments = new ObservableCollection<IAppointment>();
        private readonly ObservableCollection<ViewDefinitionBase> viewDefinitions = new ObservableCollection<ViewDefinitionBase>();

        public RadScheduleView()
        {
            this.viewDefinitions.CollectionChanged += (sender, e) =>
            {
                if (this.ActiveViewDefinition == null || !this.viewDefinitions.Contains(this.ActiveViewDefinition))
                {
                    this.ActiveViewDefinition = this.viewDefinitions.FirstOrDefault();
                }
            };
        }

        public event SelectionChangedEventHandler AppointmentSelectionChanged
        {
            add { this.AddHandler(AppointmentSelectionChangedEvent, value); }
            remove { this.RemoveHandler(AppointmentSelectionChangedEvent, value); }
        }

        /// <summary>
        /// Raised before an edited appointment is saved; Cancel keeps it unsaved. The stand-in edits no
        /// appointment itself, so nothing raises it here.
        /// </summary>
        public event EventHandler<AppointmentSavingEventArgs> AppointmentSaving;

        /// <summary>
        /// Raised before one of the schedule's own dialogs opens; Cancel keeps it closed. The stand-in
        /// has no dialogs, so nothing raises it here.
        /// </summary>
        public event EventHandler<ShowDialogEventArgs> ShowDialog;

        public IEnumerable AppointmentsSource
        {
            get { return (IEnumerable)this.GetValue(AppointmentsSourceProperty); }
            set { this.SetValue(AppointmentsSourceProperty, value); }
        }

        public IEnumerable ResourceTypesSource
        {
            get { return (IEnumerable)this.GetValue(ResourceTypesSourceProperty); }
            set { this.SetValue(ResourceTypesSourceProperty, value); }
        }

        public GroupDescriptionCollection GroupDescriptionsSource
        {
            get { return (GroupDescriptionCollection)this.GetValue(GroupDescriptionsSourceProperty); }
            set { this.SetValue(GroupDescriptionsSourceProperty, value); }
        }

        public IEnumerable SpecialSlotsSource
        {
            get { return (IEnumerable)this.GetValue(SpecialSlotsSourceProperty); }
            set { this.SetValue(SpecialSlotsSourceProperty, value); }
        }

        public DateTime CurrentDate
        {
            get { return (DateTime)this.GetValue(CurrentDateProperty); }
            set { this.SetValue(CurrentDateProperty, value); }
        }

        public Slot SelectedSlot
        {
            get { return (Slot)this.GetValue(SelectedSlotProperty); }
            set { this.SetValue(SelectedSlotProperty, value); }
        }

        public IAppointment SelectedAppointment
        {
            get { return (IAppointment)this.GetValue(SelectedAppointmentProperty); }
            set { this.SetValue(SelectedAppointmentProperty, value); }
        }

        public ObservableCollection<IAppointment> SelectedAppointments
        {
            get { return this.selectedAppointments; }
        }

        /// <summary>
        /// The view shown; the first of ViewDefinitions unless set.
        /// </summary>
        public ViewDefinitionBase ActiveViewDefinition
        {
            get { return (ViewDefinitionBase)this.GetValue(ActiveViewDefinitionProperty); }
            set { this.SetValue(ActiveViewDefinitionProperty, value); }
        }

        public ObservableCollection<ViewDefinitionBase> ViewDefinitions
        {
            get { return this.viewDefinitions; }
        }

        private static void OnSelectedAppointmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (RadScheduleView)d;
            var removed = view.selectedAppointments.ToList();
            view.selectedAppointments.Clear();
            var added = new IAppointment[0];
            if (e.NewValue != null)
            {
                added = new[] { (IAppointment)e.NewValue };
                view.selectedAppointments.Add(added[0]);
            }

            view.RaiseEvent(new SelectionChangedEventArgs(AppointmentSelectionChangedEvent, removed, added));
        }
    }

    /// <summary>
    /// A view of the schedule: how many days it shows and how far one large step moves.
    /// </summary>
    public abstract class ViewDefinitionBase : DependencyObject
    {
        protected ViewDefinitionBase()
        {
            this.VisibleDays = 1;
            this.LargeChangeInterval = new DateTimeInterval(1, 0);
        }

        public int VisibleDays { get; set; }

        public DateTimeInterval LargeChangeInterval { get; set; }
    }

    public class DayViewDefinition : ViewDefinitionBase
    {
    }

    /// <summary>
    /// The appointment about to be saved; Cancel keeps it unsaved.
    /// </summary>
    public class AppointmentSavingEventArgs : EventArgs
    {
        public AppointmentSavingEventArgs(IAppointment appointment)
        {
            this.Appointment = appointment;
        }

        public IAppointment Appointment { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A dialog about to open, by its view model; Cancel keeps it closed.
    /// </summary>
    public class ShowDialogEventArgs : EventArgs
    {
        public ShowDialogEventArgs(object dialogViewModel)
        {
            this.DialogViewModel = dialogViewModel;
        }

        public object DialogViewModel { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// View model of the schedule's appointment edit dialog.
    /// </summary>
    public class AppointmentDialogViewModel
    {
    }

    /// <summary>
    /// View model of the schedule's confirmation dialog.
    /// </summary>
    public class ConfirmDialogViewModel
    {
    }
}
