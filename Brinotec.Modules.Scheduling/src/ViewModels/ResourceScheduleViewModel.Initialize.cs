/*
 * Initialization part of ResourceScheduleViewModel. After the base navigation setup, it wires up
 * the shared selection collections and the aggregated events, replays the clinics already
 * selected, and builds the wellness handout menu items from an asynchronous query.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Events;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class ResourceScheduleViewModel
    {
        /// <summary>
        /// Hooks the schedule to the shared state and the events it reacts to, shows the clinics
        /// already selected, and loads the wellness handout types (GET PwhType/Search/~all) for
        /// the appointment menu.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Handlers are attached before the existing clinics are replayed. A clinic selected
            // later reaches SelectedClinicsCollectionChanged, while those already present go
            // through the loop below.
            State.SelectedClinics.CollectionChanged += SelectedClinicsCollectionChanged;
            State.SelectedStatuses.CollectionChanged += SelectedStatusesCollectionChanged;

            EventAggregator.Subscribe<AppointmentsChangedEvent>(OnAppointmentsChangedEvent, ThreadOption.UIThread);
            // Delivered on the UI thread, and only when ClinicLoadedPredicate accepts the event.
            EventAggregator.Subscribe<ClinicConfigurationChangedEvent>(OnRefreshClinicConfiguration, ThreadOption.UIThread, false, ClinicLoadedPredicate);
            EventAggregator.Subscribe<LockViewDisabledEvent>(OnLockViewDisabledEvent, ThreadOption.UIThread);
            EventAggregator.Subscribe<SignalConnectionStateChangedEvent>(OnSignalConnectionStateChangedEvent, ThreadOption.UIThread);
            EventAggregator.Subscribe<UserSettingsChangedEvent>(OnUserSettingsChanged, ThreadOption.UIThread);

            // ToList() iterates over a copy, so ProcessAddClinicView cannot break the enumeration
            // by changing SelectedClinics.
            foreach (var clinic in State.SelectedClinics.ToList())
            {
                ProcessAddClinicView(clinic);
            }

            // The Rx ToList gathers the whole query into one list, so the menu collection is
            // replaced once. Items are sorted by name, each handout type's ID becomes ReportType,
            // and every item carries the same report type name.
            DataQueryService.GetDataItems<PwhType>("PwhType", "Search", "~all").ToList().Subscribe(list =>
                WellnessHandoutReportItems = new ObservableCollection<SubReportItem>(list.OrderBy(x => x.Name).Select(x => new SubReportItem
                    {
                        Name = x.Name,
                        ReportType = x.ID,
                        ReportName = "Brinotec.Modules.PatientProfile.Reports.PatientWellnessHandout, Brinotec.Modules.PatientProfile.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
                    })));
        }
    }
}
