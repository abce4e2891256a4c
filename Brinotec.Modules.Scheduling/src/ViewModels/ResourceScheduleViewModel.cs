/*
 * A WPF view model, exported through MEF, behind a Telerik schedule view of appointments across
 * resources. The constructor builds five resource types, one for each length of 10, 15, 20, 30 and
 * 60, and gives each its own one-item resource-type collection and grouping description. Two
 * dictionaries index these by that number. The constructor also creates the appointment
 * collections and wires every command to a pair of handler and can-execute methods of the class.
 * MasterSlot holds the slots that the SelectedSlot setter searches to find the access block under
 * a selection. That block is published to the shared State.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using AutoMapper;

using FluentDateTime;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Services;

using NLog;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Input;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Data;

namespace Brinotec.Modules.Scheduling.ViewModels
{
  [Export]
  public partial class ResourceScheduleViewModel : ScheduleViewModelBase
  {
# region Member Data
    /// <summary>
    /// Set once in the constructor from NLog's GetCurrentClassLogger, so log entries are named
    /// after this class.
    /// </summary>
    private readonly Logger logger;
    private ObservableCollection<Brinotec.Client.Infrastructure.SubReportItem> wellnessHandoutReportItems;
    /// <summary>
    /// A plain List, so bindings see a change only when the whole list is replaced through
    /// OpenPatients, not when items are added to it.
    /// </summary>
    private List<CopiedAppointmentData> openPatients;
    /// <summary>
    /// Created empty in the constructor and exposed through CopiedPatients, whose observable type
    /// lets the view follow items as they are added or removed.
    /// </summary>
    private ObservableCollection<CopiedAppointmentData> copiedPatients;
    private DispatcherTimer timer;
    private DateTime lastAutoRefresh;

    /// <summary>
    /// The slots searched by the SelectedSlot setter; it must be non-null before a selection is
    /// made, and the constructor creates it empty for that reason.
    /// </summary>
    private ObservableCollection<Slot> masterSlot;
    private Slot selectedSlot;

    /// <summary>
    /// Keyed by 10, 15, 20, 30 and 60, matching the display names of the types it holds. It is
    /// filled once in the constructor and is readonly, so these keys never change.
    /// </summary>
    private readonly Dictionary<Int64, IResourceType> resourceTypeDictionary;
    /// <summary>
    /// Same keys as resourceTypeDictionary, but each value is the one-item collection that wraps
    /// that type, such as key 15 mapping to ResourceTypes1.
    /// </summary>
    private readonly Dictionary<Int64, ObservableCollection<IResourceType>> resourceTypesDictionary;

    private ObservableCollection<ScheduleViewAppointment> appointments;
    private ObservableCollection<ScheduleViewAppointment> filteredAppointments;

    private bool isModalBusy = false;
# endregion Member Data

# region Properties
    /// <summary>
    /// MEF property imports are set after the constructor runs, so none of these services can be
    /// used inside the constructor.
    /// </summary>
    [Import]
    public IPatientWorkspaceService PatientWorkspaceService { get; set; }

    [Import]
    public IAppointmentDataProvider AppointmentDataProvider { get; set; }

    [Import]
    public IAvailabilityProvider AvailabilityProvider { get; set; }

    [Import]
    public IUserSettingsService UserSettingsService { get; set; }

    public ObservableCollection<Brinotec.Client.Infrastructure.SubReportItem> WellnessHandoutReportItems
    {
      get
      {
        return this.wellnessHandoutReportItems;
      }
      set
      {
        this.wellnessHandoutReportItems = value;
        // Raises the notification on every assignment, even when the same instance is assigned
        // again; changes to items inside the collection are not announced here.
        this.RaisePropertyChanged(() => this.WellnessHandoutReportItems);
      }
    }

    public List<CopiedAppointmentData> OpenPatients
    {
      get
      {
        return this.openPatients;
      }
      set
      {
        this.openPatients = value;
        this.RaisePropertyChanged(() => this.OpenPatients);
      }
    }

    public ObservableCollection<CopiedAppointmentData> CopiedPatients
    {
      get
      {
        return this.copiedPatients;
      }
      set
      {
        this.copiedPatients = value;
        this.RaisePropertyChanged(() => this.CopiedPatients);
      }
    }

    /// <summary>
    /// Both requests are created in the constructor, so a view can bind to them and show an error
    /// or confirmation dialog when the view model raises one.
    /// </summary>
    public InteractionRequest<Confirmation> ErrorNotification { get; set; }
    public InteractionRequest<Confirmation> ConfirmationNotification { get; set; }

    /// <summary>
    /// Every type has the Name "Resource" and allows multiple selection; only the display name
    /// tells them apart.
    /// </summary>
    public IResourceType FifteenMinuteResourceType { get; set; }
    public IResourceType TenMinuteResourceType { get; set; }
    public IResourceType TwentyMinuteResourceType { get; set; }
    public IResourceType ThirtyMinuteResourceType { get; set; }
    public IResourceType SixtyMinuteResourceType { get; set; }

    /// <summary>
    /// Each collection holds exactly one type, and the numeric suffix follows the order 10, 15, 20,
    /// 30, 60, so ResourceTypes3 wraps the thirty-minute type.
    /// </summary>
    public ObservableCollection<IResourceType> ResourceTypes0 { get; set; }
    public ObservableCollection<IResourceType> ResourceTypes1 { get; set; }
    public ObservableCollection<IResourceType> ResourceTypes2 { get; set; }
    public ObservableCollection<IResourceType> ResourceTypes3 { get; set; }
    public ObservableCollection<IResourceType> ResourceTypes4 { get; set; }

    /// <summary>
    /// Each is a separate instance grouping by resource type "Resource", the Name shared by all
    /// five types; ShowNullGroup false hides the group for items that have no resource of that
    /// type.
    /// </summary>
    public GroupDescriptionCollection GroupDescriptions0 { get; set; }
    public GroupDescriptionCollection GroupDescriptions1 { get; set; }
    public GroupDescriptionCollection GroupDescriptions2 { get; set; }
    public GroupDescriptionCollection GroupDescriptions3 { get; set; }
    public GroupDescriptionCollection GroupDescriptions4 { get; set; }

    public ObservableCollection<Slot> MasterSlot
    {
      get
      {
        return this.masterSlot;
      }
      set
      {
        this.masterSlot = value;
        this.RaisePropertyChanged(() => this.MasterSlot);
      }
    }

    /// <summary>
    /// Unlike the other properties, this setter raises no change notification.
    /// </summary>
    public Slot SelectedSlot
    {
      get
      {
        return this.selectedSlot;
      }
      set
      {
        // A null selection leaves State.SelectedSlot as it was; only a non-null selection searches
        // for a block.
        if (value != null)
        {
          // Matches on the first resource's name, the weekday and the time of day, ignoring the
          // date, with the start inside the half-open range [Start, End). Example: a Monday block
          // from 09:00 to 12:00 matches a Monday selection at 11:30 but not one at 12:00. A slot
          // with an empty Resources list throws here. When blocks overlap, the first one in
          // MasterSlot order wins, and the is filter makes the final as cast always succeed.
          var accessBlockSlot = (from x in MasterSlot
                                 where (x.Resources[0].ResourceName == value.Resources[0].ResourceName)
                                 where (x.Start.DayOfWeek == value.Start.DayOfWeek)
                                 where (x.Start.TimeOfDay <= value.Start.TimeOfDay)
                                 where (x.End.TimeOfDay > value.Start.TimeOfDay)
                                 where (x is AccessBlockSlot)
                                 select x).ToList().FirstOrDefault() as AccessBlockSlot;

          // Becomes null when no block matches, which clears any block recorded by an earlier
          // selection.
          State.SelectedSlot = accessBlockSlot;
        }

        this.selectedSlot = value;
      }
    }
#endregion Properties

#region Constructor
    /// <summary>
    /// The order of steps matters: each resource type must be assigned before the dictionaries and
    /// collections that capture it. Otherwise they would hold null references.
    /// </summary>
    public ResourceScheduleViewModel()
    {
      this.logger = LogManager.GetCurrentClassLogger();

      MasterSlot = new ObservableCollection<Slot>();

      this.TenMinuteResourceType = new ResourceType { AllowMultipleSelection = true, DisplayName = "Ten Minute", Name = "Resource" };
      this.FifteenMinuteResourceType = new ResourceType { AllowMultipleSelection = true, DisplayName = "Fifteen Minute", Name = "Resource" };
      this.TwentyMinuteResourceType = new ResourceType { AllowMultipleSelection = true, DisplayName = "Twenty Minute", Name = "Resource" };
      this.ThirtyMinuteResourceType = new ResourceType { AllowMultipleSelection = true, DisplayName = "Thirty Minute", Name = "Resource" };
      this.SixtyMinuteResourceType = new ResourceType { AllowMultipleSelection = true, DisplayName = "Sixty Minute", Name = "Resource" };

      // Maps each length to its resource type for lookup by number.
      this.resourceTypeDictionary = new Dictionary<Int64, IResourceType>() {
        { 10, this.TenMinuteResourceType },
        { 15, this.FifteenMinuteResourceType },
        { 20, this.TwentyMinuteResourceType },
        { 30, this.ThirtyMinuteResourceType },
        { 60, this.SixtyMinuteResourceType }
      };

      // Wraps each type in its own collection so each schedule view can bind to a single type.
      this.ResourceTypes0 = new ObservableCollection<IResourceType> { this.TenMinuteResourceType };
      this.ResourceTypes1 = new ObservableCollection<IResourceType> { this.FifteenMinuteResourceType };
      this.ResourceTypes2 = new ObservableCollection<IResourceType> { this.TwentyMinuteResourceType };
      this.ResourceTypes3 = new ObservableCollection<IResourceType> { this.ThirtyMinuteResourceType };
      this.ResourceTypes4 = new ObservableCollection<IResourceType> { this.SixtyMinuteResourceType };

      // Built after the ResourceTypes collections so it stores those same instances rather than
      // nulls.
      this.resourceTypesDictionary = new Dictionary<Int64, ObservableCollection<IResourceType>>() {
        { 10, this.ResourceTypes0 },
        { 15, this.ResourceTypes1 },
        { 20, this.ResourceTypes2 },
        { 30, this.ResourceTypes3 },
        { 60, this.ResourceTypes4 }
      };

      // One description per view instead of a shared one, each grouping by the "Resource" name
      // used by all five types.
      this.GroupDescriptions0 = new GroupDescriptionCollection { new ResourceGroupDescription { ResourceType = "Resource", ShowNullGroup = false } };
      this.GroupDescriptions1 = new GroupDescriptionCollection { new ResourceGroupDescription { ResourceType = "Resource", ShowNullGroup = false } };
      this.GroupDescriptions2 = new GroupDescriptionCollection { new ResourceGroupDescription { ResourceType = "Resource", ShowNullGroup = false } };
      this.GroupDescriptions3 = new GroupDescriptionCollection { new ResourceGroupDescription { ResourceType = "Resource", ShowNullGroup = false } };
      this.GroupDescriptions4 = new GroupDescriptionCollection { new ResourceGroupDescription { ResourceType = "Resource", ShowNullGroup = false } };

      // Both collections start empty and are assigned through the properties, which raise change
      // notifications.
      this.Appointments = new ObservableCollection<ScheduleViewAppointment>();
      this.FilteredAppointments = new ObservableCollection<ScheduleViewAppointment>();

      // Parallel-appointment commands use separate handlers from the regular create, walk-in and
      // schedule-for commands below.
      this.CreateParallelAppointmentCommand = new DelegateCommand<Object>(this.ExecuteCreateParallelAppointmentCommand, this.CanExecuteCreateParallelAppointmentCommand);
      this.ParallelWalkinAppointmentCommand = new DelegateCommand<Object>(this.ExecuteParallelWalkinAppointmentCommand, this.CanExecuteParallelWalkinAppointmentCommand);
      this.CanScheduleParallelAppointmentForCommand = new DelegateCommand<Object>(ExecuteCanScheduleParallelAppointmentForCommand, this.CanExecuteCanScheduleParallelAppointmentForCommand);
      // The commands typed on RadRoutedEventArgs receive a Telerik routed event's arguments, while
      // the Object commands receive a command parameter and have can-execute checks.
      this.ScheduleParallelAppointmentForCommand = new DelegateCommand<RadRoutedEventArgs>(this.ExecuteScheduleParallelAppointmentForCommand);
      this.CreateAppointmentCommand = new DelegateCommand<Object>(this.OnCreateAppointment, this.CanExecuteCreateAppointment);
      this.CreateBlockCommand = new DelegateCommand<Object>(this.OnCreateBlock, this.CanExecuteCreateBlock);
      this.WalkinAppointmentCommand = new DelegateCommand<Object>(this.OnWalkinAppointment, this.CanExecuteWalkinAppointment);
      this.CheckInAppointmentCommand = new DelegateCommand<Object>(this.OnCheckInAppointment, this.CanExecuteCheckIn);
      this.CheckOutAppointmentCommand = new DelegateCommand<Object>(this.OnCheckOutAppointment, this.CanExecuteCheckOut);
      this.CancelAppointmentCommand = new DelegateCommand<Object>(this.OnCancelAppointment, this.CanExecuteCancel);
      this.NoShowAppointmentCommand = new DelegateCommand<Object>(this.OnNoShowAppointment, this.CanExecuteNoShow);
      this.UndoCheckInAppointmentCommand = new DelegateCommand<Object>(this.OnUndoCheckInAppointment, this.CanExecuteUndoCheckIn);
      this.UndoCheckOutAppointmentCommand = new DelegateCommand<Object>(this.OnUndoCheckOutAppointment, this.CanExecuteUndoCheckOut);
      this.UndoNoShowAppointmentCommand = new DelegateCommand<Object>(this.OnUndoNoShowAppointment, this.CanExecuteUndoNoShow);
      this.UndoCancelAppointmentCommand = new DelegateCommand<Object>(this.OnUndoCancelAppointment, this.CanExecuteUndoCancel);
      // Receives the schedule view's AppointmentSavingEventArgs and has no can-execute check.
      this.SavingAppointment = new DelegateCommand<AppointmentSavingEventArgs>(this.OnSavingAppointment);
      this.ScheduleAppointmentForCommand = new DelegateCommand<RadRoutedEventArgs>(this.OnScheduleAppointmentFor);
      this.CanScheduleAppointmentForCommand = new DelegateCommand<Object>(OnCanScheduleAppointmentFor, this.CanExecuteScheduleAppointmentFor);
      this.ViewAppointmentDetailCommand = new DelegateCommand<Object>(this.OnViewAppointmentDetail, CanViewAppointmentDetail);
      this.FixAppointmentCommand = new DelegateCommand<Object>(this.ExecuteFixAppointmentCommand, this.CanExecuteFixAppointmentCommand);
      // Created before the copy and paste commands that work with copied patients.
      this.CopiedPatients = new ObservableCollection<CopiedAppointmentData>();
      this.CopyPatientCommand = new DelegateCommand<Object>(this.ExecuteCopyPatientCommand, CanExecuteCopyPatientCommand);
      this.CanPastePatientCommand = new DelegateCommand<Object>(ExecuteCanPasteCommand, this.CanExecuteCanPasteCommand);
      this.PastePatientCommand = new DelegateCommand<RadRoutedEventArgs>(this.ExecutePastePatientCommand);
      // The non-generic DelegateCommand name exists in both the Prism and Telerik namespaces
      // imported above, so each use is fully qualified to choose one.
      this.ChangeSchedulerVisibleDateRangeCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ExecuteChangeSchedulerVisibleDateRangeCommand);
      this.ForceRefreshAppointmentsViewCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.ExecuteForceRefreshAppointmentsViewCommand);
      this.SelectedClinicForMonthChangedCommand = new DelegateCommand<System.Windows.Controls.SelectionChangedEventArgs>(this.ExecuteSelectedClinicForMonthChangedCommand);
      this.UpdateSchedulerOnMonthModeChangedCommand = new DelegateCommand<Object>(this.ExecuteUpdateSchedulerOnMonthModeChangedCommand);
      // Nullable Boolean, so the handler can also receive a null toggle state.
      this.ToggleIntegratedModeCommand = new DelegateCommand<Boolean?>(this.ToggleIntegratedMode);

      this.ErrorNotification = new InteractionRequest<Confirmation>();
      this.ConfirmationNotification = new InteractionRequest<Confirmation>();

      // Today uses Prism's command, while next and previous use Telerik's command type, each with
      // its own can-execute method.
      this.GoToTodayCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(this.OnGoToTodayCommand, this.CanExecuteGoToToday);
      this.NextDateCommand = new Telerik.Windows.Controls.DelegateCommand(this.OnNextDateCommand, this.CanExecuteNextDate);
      this.PreviousDateCommand = new Telerik.Windows.Controls.DelegateCommand(this.OnPreviousDateCommand, this.CanExecutePreviousDate);

      // Each letter command checks through its own can-execute method whether the letter may be
      // printed.
      this.PrintPreAppointmentLetterCommand = new DelegateCommand<Object>(this.ExecutePrintPreAppointmentLetterCommand, CanExecutePrintPreAppointmentLetterCommand);
      this.PrintNoShowLetterCommand = new DelegateCommand<Object>(this.ExecutePrintNoShowLetterCommand, CanExecutePrintNoShowLetterCommand);
      this.PrintClinicCancelledLetterCommand = new DelegateCommand<Object>(this.ExecutePrintClinicCancelledLetterCommand, CanExecutePrintClinicCancelledLetterCommand);
      this.PrintPatientCancelledLetterCommand = new DelegateCommand<Object>(this.ExecutePrintPatientCancelledLetterCommand, CanExecutePrintPatientCancelledLetterCommand);
      this.PrintFutureAppointmentLetterCommand = new DelegateCommand<Object>(this.ExecutePrintFutureAppointmentLetterCommand, CanExecutePrintFutureAppointmentLetterCommand);
      // The wellness handout has both a routed-event print command and a separate can-print
      // command with its own check.
      this.PrintWellnessHandoutReportCommand = new DelegateCommand<RadRoutedEventArgs>(this.ExecutePrintWellnessHandoutReportCommand);
      this.CanPrintWellnessHandoutReportCommand = new DelegateCommand<Object>(this.ExecuteCanPrintWellnessHandoutReportCommand, CanExecuteCanPrintWellnessHandoutReportCommand);
      this.PrintRoutingSlipReportCommand = new DelegateCommand<Object>(this.ExecutePrintRoutingSlipReportCommand, CanExecutePrintRoutingSlipReportCommand);

      // Has its own can-execute check like the other patient commands.
      this.SetRemotePatientContextCommand = new DelegateCommand<Object>(this.ExecuteSetRemotePatientContextCommand, CanExecuteSetRemotePatientContextCommand);
    }
#endregion Constructor

#region Properties
    /// <summary>
    /// Replacing the collection raises a change notification, so bindings pick up a new instance;
    /// edits to its items are announced by the collection itself.
    /// </summary>
    public ObservableCollection<ScheduleViewAppointment> Appointments
    {
      get
      {
        return this.appointments;
      }
      set
      {
        this.appointments = value;
        this.RaisePropertyChanged(() => this.Appointments);
      }
    }

    /// <summary>
    /// Kept apart from Appointments so the view can show a subset without changing the full list.
    /// </summary>
    public ObservableCollection<ScheduleViewAppointment> FilteredAppointments
    {
      get
      {
        return this.filteredAppointments;
      }
      set
      {
        this.filteredAppointments = value;
        this.RaisePropertyChanged(() => this.FilteredAppointments);
      }
    }
    /// <summary>
    /// These four parallel-appointment commands are set only in the constructor.
    /// </summary>
    public ICommand CreateParallelAppointmentCommand { get; private set; }
    public ICommand ParallelWalkinAppointmentCommand { get; private set; }
    public ICommand CanScheduleParallelAppointmentForCommand { get; private set; }
    public ICommand ScheduleParallelAppointmentForCommand { get; private set; }

    public ICommand CreateAppointmentCommand { get; private set; }
    public ICommand CreateBlockCommand { get; private set; }
    public ICommand WalkinAppointmentCommand { get; private set; }
    public ICommand CheckInAppointmentCommand { get; private set; }
    public ICommand CheckOutAppointmentCommand { get; private set; }
    public ICommand CancelAppointmentCommand { get; private set; }
    public ICommand NoShowAppointmentCommand { get; private set; }
    public ICommand UndoCheckInAppointmentCommand { get; private set; }
    public ICommand UndoCheckOutAppointmentCommand { get; private set; }
    public ICommand UndoNoShowAppointmentCommand { get; private set; }
    public ICommand UndoCancelAppointmentCommand { get; private set; }
    public ICommand SavingAppointment { get; private set; }
    public ICommand ScheduleAppointmentForCommand { get; private set; }
    /// <summary>
    /// Unlike most commands here, this one and ViewAppointmentDetailCommand have public setters, so
    /// code outside the class can replace them after the constructor.
    /// </summary>
    public ICommand CanScheduleAppointmentForCommand { get; set; }
    public ICommand ViewAppointmentDetailCommand { get; set; }
    public ICommand CopyPatientCommand { get; private set; }
    public ICommand CanPastePatientCommand { get; private set; }
    public ICommand PastePatientCommand { get; private set; }
    public ICommand GoToTodayCommand { get; private set; }
    public ICommand NextDateCommand { get; private set; }
    public ICommand PreviousDateCommand { get; private set; }
    /// <summary>
    /// Bound to the integrated-mode toggle and typed on Boolean? to match ToggleIntegratedMode.
    /// </summary>
    public ICommand ToggleIntegratedModeCommand { get; private set; }
#endregion Properties
  }
}
