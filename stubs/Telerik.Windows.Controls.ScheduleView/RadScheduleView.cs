// Stand-in for Telerik RadControls for Silverlight (Telerik.Windows.Controls.ScheduleView.dll): schedule view.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The schedule control: holds the appointments, resource types, groupings and special slots it is
    /// given, the current date, the selected slot and the selected appointments. Selecting an appointment
    /// raises AppointmentSelectionChanged. Its template (Themes/Generic.xaml) lists the appointments of the
    /// days the active view shows from the current date, and the time slots of those days for each resource
    /// of its resource types (MinorTickLength long), to select one of each. It opens no dialogs of its own.
    /// </summary>
    public class RadScheduleView : Control
    {
        public static readonly DependencyProperty AppointmentsSourceProperty = DependencyProperty.Register(
            "AppointmentsSource", typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null, OnAppointmentsSourceChanged));

        public static readonly DependencyProperty ResourceTypesSourceProperty = DependencyProperty.Register(
            "ResourceTypesSource", typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null, OnResourceTypesSourceChanged));

        public static readonly DependencyProperty GroupDescriptionsSourceProperty = DependencyProperty.Register(
            "GroupDescriptionsSource", typeof(GroupDescriptionCollection), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly DependencyProperty SpecialSlotsSourceProperty = DependencyProperty.Register(
            "SpecialSlotsSource", typeof(IEnumerable), typeof(RadScheduleView), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register(
            "CurrentDate", typeof(DateTime), typeof(RadScheduleView), new PropertyMetadata(DateTime.Today, OnShownDaysChanged));

        public static readonly DependencyProperty SelectedSlotProperty = DependencyProperty.Register(
            "SelectedSlot", typeof(Slot), typeof(RadScheduleView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedAppointmentProperty = DependencyProperty.Register(
            "SelectedAppointment", typeof(IAppointment), typeof(RadScheduleView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedAppointmentChanged));

        public static readonly DependencyProperty ActiveViewDefinitionProperty = DependencyProperty.Register(
            "ActiveViewDefinition", typeof(ViewDefinitionBase), typeof(RadScheduleView), new PropertyMetadata(null, OnShownDaysChanged));

        public static readonly RoutedEvent AppointmentSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "AppointmentSelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadScheduleView));

        private readonly ObservableCollection<IAppointment> selectedAppointments = new ObservableCollection<IAppointment>();
        private readonly ObservableCollection<ViewDefinitionBase> viewDefinitions = new ObservableCollection<ViewDefinitionBase>();
        private readonly ObservableCollection<IAppointment> shownAppointments = new ObservableCollection<IAppointment>();
        private readonly ObservableCollection<Slot> shownSlots = new ObservableCollection<Slot>();

        static RadScheduleView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadScheduleView), new FrameworkPropertyMetadata(typeof(RadScheduleView)));
        }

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

        /// <summary>
        /// The appointments of the shown days, by start.
        /// </summary>
        public ObservableCollection<IAppointment> ShownAppointments
        {
            get { return this.shownAppointments; }
        }

        /// <summary>
        /// The time slots of the shown days, by resource and start.
        /// </summary>
        public ObservableCollection<Slot> ShownSlots
        {
            get { return this.shownSlots; }
        }

        private DateTime FirstDay
        {
            get { return this.CurrentDate.Date; }
        }

        private DateTime EndDay
        {
            get { return this.FirstDay.AddDays(this.ActiveViewDefinition == null ? 1 : this.ActiveViewDefinition.VisibleDays); }
        }

        private static void OnAppointmentsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (RadScheduleView)d;
            Listen(e.OldValue, e.NewValue, view.OnAppointmentsChanged);
            view.ShowAppointments();
        }

        private static void OnResourceTypesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (RadScheduleView)d;
            Listen(e.OldValue, e.NewValue, view.OnResourcesChanged);
            view.ShowSlots();
        }

        private static void OnShownDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (RadScheduleView)d;
            view.ShowAppointments();
            view.ShowSlots();
        }

        private static void Listen(object oldSource, object newSource, NotifyCollectionChangedEventHandler handler)
        {
            if (oldSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldSource).CollectionChanged -= handler;
            }

            if (newSource is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newSource).CollectionChanged += handler;
            }
        }

        private void OnAppointmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ShowAppointments();
        }

        private void OnResourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ShowSlots();
        }

        private void ShowAppointments()
        {
            this.shownAppointments.Clear();
            var appointments = this.AppointmentsSource == null ? new IAppointment[0] : this.AppointmentsSource.OfType<IAppointment>();
            foreach (var appointment in appointments.Where(a => a.Start < this.EndDay && a.End > this.FirstDay).OrderBy(a => a.Start).ToList())
            {
                this.shownAppointments.Add(appointment);
            }
        }

        /// <summary>
        /// Slots of MinorTickLength through each shown day, for each resource of the resource types (their
        /// resource lists are watched too), or without a resource when there is none.
        /// </summary>
        private void ShowSlots()
        {
            this.shownSlots.Clear();
            var types = this.ResourceTypesSource == null ? new IResourceType[0] : this.ResourceTypesSource.OfType<IResourceType>().ToArray();
            foreach (var type in types)
            {
                type.Resources.CollectionChanged -= this.OnResourcesChanged;
                type.Resources.CollectionChanged += this.OnResourcesChanged;
            }

            var resources = types.SelectMany(t => t.Resources).Select(r => new[] { r }).ToList();
            if (resources.Count == 0)
            {
                resources.Add(new IResource[0]);
            }

            var tick = this.ActiveViewDefinition == null ? TimeSpan.FromHours(1) : this.ActiveViewDefinition.MinorTickLength;
            foreach (var resource in resources)
            {
                for (var start = this.FirstDay; start < this.EndDay; start += tick)
                {
                    this.shownSlots.Add(new Slot(start, start + tick, resource));
                }
            }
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
    /// A view of the schedule: how many days it shows, how long its time slots are and how far one large
    /// step moves.
    /// </summary>
    public abstract class ViewDefinitionBase : DependencyObject
    {
        protected ViewDefinitionBase()
        {
            this.VisibleDays = 1;
            this.MinorTickLength = TimeSpan.FromHours(1);
            this.LargeChangeInterval = new DateTimeInterval(1, 0);
        }

        public int VisibleDays { get; set; }

        [TypeConverter(typeof(TickLengthConverter))]
        public TimeSpan MinorTickLength { get; set; }

        public DateTimeInterval LargeChangeInterval { get; set; }
    }

    /// <summary>
    /// Reads a tick length as the schedule's XAML writes it: a number and a unit, "10min", "1h" or "1day".
    /// </summary>
    public class TickLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = ((string)value).Trim().ToLowerInvariant();
            var digits = new string(text.TakeWhile(char.IsDigit).ToArray());
            var count = int.Parse(digits, CultureInfo.InvariantCulture);
            switch (text.Substring(digits.Length))
            {
                case "min": return TimeSpan.FromMinutes(count);
                case "h": return TimeSpan.FromHours(count);
                case "day": return TimeSpan.FromDays(count);
                default: throw new FormatException("Unknown tick length " + value);
            }
        }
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
