/*
 * Holds the state shared by scheduling edit popups: an injected scheduler state, a title, a
 * loading flag, and the patient being scheduled with that patient's record flags. Each settable
 * property raises a change notification so bound views refresh. Setting the patient also fills in
 * a missing health record number from the current division and then runs validation. A command
 * opens the chosen patient's workspace through the injected workspace service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class ScheduleEditViewModelBase : PopupValidatingViewModel
    {
        private SchedulerStateViewModel state;
        private string title;
        private bool isLoading;
        private PatientBanner patient;
        private List<PatientRecordFlag> patientRecordFlags;

        /// <summary>
        /// Both commands are created here, so bindings get a fixed instance; the imported services
        /// they rely on are set by MEF after construction.
        /// </summary>
        public ScheduleEditViewModelBase()
        {
            OpenPatientWorkspaceCommand = new DelegateCommand<object>(OnOpenPatientWorkspace);
            PrfMenuOpeningCommand = new DelegateCommand(ExecutePrfMenuOpeningCommand);
        }

        [Import]
        public IParameterService ParameterService { get; set; }

        /// <summary>
        /// Gets and sets the State.
        /// </summary>
        [Import]
        public SchedulerStateViewModel State
        {
            get
            {
                return state;
            }
            set 
            { 
                // Initialize runs on the incoming value before it is stored, so State never holds
                // an instance that has not been initialized.
                value.Initialize();
                state = value;
            }
        }

        /// <summary>
        /// Gets and sets the Title.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Gets and sets the PatientWorkspaceService.
        /// </summary>
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        public ICommand OpenPatientWorkspaceCommand { get; set; }

        protected virtual void OnOpenPatientWorkspace(object obj)
        {
            // Any argument that is not a PatientBanner, null included, is ignored. The empty
            // callback discards whatever the service reports back.
            var patient = obj as PatientBanner;
            if (patient == null)
                return;
            PatientWorkspaceService.OpenPatientWorkspace(patient.ID, r => { });
        }

        public ICommand PrfMenuOpeningCommand { get; set; }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public PatientBanner Patient
        {
            get { return patient; }
            set
            {
                // Only a patient with no health record number is filled in. The first entry whose
                // facility Id equals the current division ID as a string is used, so division 12
                // matches facility Id "12". With no match, both number and status become null.
                if (value != null && string.IsNullOrEmpty(value.HealthRecordNumber))
                {
                    var hrn = value.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == this.AppContext.CurrentDivision.ID.ToString());
                    value.HealthRecordNumber = (hrn != null) ? hrn.RecordNumber : null;
                    value.HealthRecordStatus = (hrn != null && hrn.Status != null) ? hrn.Status.Name : null;
                }
                patient = value;
                RaisePropertyChanged(() => Patient);
                // Validation runs after the new patient is stored, so it checks the value just
                // set.
                Validate();
            }
        }

        public List<PatientRecordFlag> PatientRecordFlags
        {
            get { return patientRecordFlags; }
            set
            {
                patientRecordFlags = value;
                RaisePropertyChanged(() => PatientRecordFlags);
            }
        }
    }
}
