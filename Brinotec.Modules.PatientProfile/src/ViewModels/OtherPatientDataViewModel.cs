/*
 * Loads a patient's migrant worker and homeless answers together with the current division's
 * registration parameters, and exposes the latest answers and two display flags for binding. A
 * load runs through ExecuteLoadCommand, which combines both queries and sets all four properties
 * at once. After initialization, a status-changed event for this patient triggers a reload that
 * bypasses the cache. The edit command opens the migrant editor, and only when the patient may be
 * edited.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// The migrant worker and homeless section of the patient profile. The profile adds it only
    /// when the division displays either; each part shows as its registration parameter says.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OtherPatientDataViewModel : PatientScopedViewModel
    {
        /// <summary>
        /// Backing fields for the bound properties. Each setter raises a change notification even
        /// when the value has not changed.
        /// </summary>
        private MigrantWorker migrantWorker;
        private Homeless homeless;
        private bool displayMigrant;
        private bool displayHomeless;

        public OtherPatientDataViewModel()
        {
            EditMigrantHomelessCommand = new DelegateCommand<object>(OnEditMigrantHomeless);
        }

        public DelegateCommand<object> EditMigrantHomelessCommand { get; private set; }

        /// <summary>
        /// The latest migrant worker answer, or null when none was recorded.
        /// </summary>
        public MigrantWorker MigrantWorker
        {
            get { return migrantWorker; }
            set
            {
                migrantWorker = value;
                RaisePropertyChanged(() => MigrantWorker);
            }
        }

        /// <summary>
        /// The latest homeless answer, or null when none was recorded.
        /// </summary>
        public Homeless Homeless
        {
            get { return homeless; }
            set
            {
                homeless = value;
                RaisePropertyChanged(() => Homeless);
            }
        }

        public bool DisplayMigrant
        {
            get { return displayMigrant; }
            set
            {
                displayMigrant = value;
                RaisePropertyChanged(() => DisplayMigrant);
            }
        }

        public bool DisplayHomeless
        {
            get { return displayHomeless; }
            set
            {
                displayHomeless = value;
                RaisePropertyChanged(() => DisplayHomeless);
            }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // The migrant editor publishes this event after a save; only this patient's pass.
            EventAggregator.Subscribe<PatientMigrantHomelessStatusChangedEvent>(OnMigrantHomelessStatusChanged, ThreadOption.UIThread, false, PatientEventPredicate);
        }

        private void OnMigrantHomelessStatusChanged(PatientMigrantHomelessStatusChangedEvent args)
        {
            // RefreshCache forces a fresh query, so the answer just saved replaces the cached
            // status.
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        private void OnEditMigrantHomeless(object obj)
        {
            // When the patient cannot be edited, the command does nothing and gives no feedback.
            if (CanEditPatient)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "MigrantEditView");
            }
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // Cleared only in the completion callback below, after both queries have completed.
            IsBusy = true;
            // The status is keyed by patient and follows the caller's refresh flag. The
            // registration parameters below are keyed by the current division's ID and are always
            // passed false for refresh.
            var status = DataQueryService.GetDataItem<MigrantHomelessStatus>("MigrantHomelessStatus", PatientId, loadParams.RefreshCache, 5);
            var registrationParameters = DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", AppContext.CurrentDivision.ID.ToString(), false, 480);

            // CombineLatest first emits once each source has produced a value, then again on every
            // later value. The list keeps source order, so index 0 holds the status and index 1
            // holds the parameters.
            Observable.CombineLatest<object>(status, registrationParameters).Subscribe(xlist =>
            {
                var mg = (MigrantHomelessStatus)xlist[0];
                var regParameters = (RegistrationParameters)xlist[1];
                // The last entry of each list is the latest answer, as the migrant editor reads it.
                MigrantWorker = mg.MigrantWorker != null ? mg.MigrantWorker.LastOrDefault() : null;
                Homeless = mg.Homeless != null ? mg.Homeless.LastOrDefault() : null;
                // Null parameters hide both parts. For example, a division whose
                // DisplayMigrantWorker is true and DisplayHomless is false shows only the migrant
                // part.
                DisplayMigrant = regParameters != null && regParameters.DisplayMigrantWorker;
                DisplayHomeless = regParameters != null && regParameters.DisplayHomless;
            },
            () =>
            {
                IsBusy = false;
                // The caller's optional callback runs after IsBusy is cleared.
                if (loadParams.OnCompleted != null)
                {
                    loadParams.OnCompleted();
                }
            });
        }

        public override string ToString()
        {
            // The label is fixed and does not depend on patient or load state.
            return "Other Patient Data";
        }
    }
}
