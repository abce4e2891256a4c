/*
 * Inpatient version of the ADT edit popup: it marks the view model as inpatient, adds an attending
 * physician search and ties the popup to a CurrentInpatientAdmission. The admission comes either
 * from the first argument to Initialize or, when a patient is picked and none is set, from a query
 * by the patient's current admission ID. Setting the admission fills Patient if it is empty. A
 * fetched admission is passed on to ExecuteInpatientAdmissionChangedCommand, an empty hook for
 * subclasses.
 */
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;
using System.Reactive.Linq;
using System.ComponentModel.Composition;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtInpatientEditViewModelBase : AdtEditViewModelBase
    {
        private CurrentInpatientAdmission inpatientAdmission;
        private Person attendingPhysician;
        private ObservableCollection<Person> attendingPhysicianSearchResults;

        public AdtInpatientEditViewModelBase()
        {
            isInpatient = true;

            AttendingPhysicianSearchResults = new ObservableCollection<Person>();

            AttendingPhysicianSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteAttendingPhysicianSearchCommand);

            InpatientAdmissionChangedCommand = new DelegateCommand<CurrentInpatientAdmission>(ExecuteInpatientAdmissionChangedCommand);
        }

        public override void Initialize(params object[] args)
        {
            // Only the first argument is used; with no arguments the admission is left as is, and
            // an argument of another type sets it to null.
            if (args.Count() > 0)
                InpatientAdmission = args[0] as CurrentInpatientAdmission;
        }


        public CurrentInpatientAdmission InpatientAdmission
        {
            get { return this.inpatientAdmission; }
            set
            {
                this.inpatientAdmission = value;
                RaisePropertyChanged(() => InpatientAdmission);

                // A patient that is already set is kept, so the admission only supplies Patient
                // when none has been chosen.
                if(inpatientAdmission != null && Patient == null)
                {
                    // Picks the first record number whose facility ID equals the current
                    // division's ID as a string; this writes into the admission's own patient
                    // object, and with no match its record number stays unchanged.
                    HealthRecordNumber hrn = inpatientAdmission.Patient.HealthRecordNumbers.Where(h => h.Facility.Id.Equals(AppContext.CurrentDivision.ID.ToString())).FirstOrDefault();

                    if (hrn != null)
                        inpatientAdmission.Patient.HealthRecordNumber = hrn.RecordNumber;

                    Patient = inpatientAdmission.Patient;
                }
            }
        }

        protected override void ExecutePatientSelectedCommand()
        {
            if (InpatientAdmission != null)
                return;

            // A patient without a current admission ID loads nothing.
            if (!Patient.CurrentAdmissionId.HasValue)
                return;

            IsBusy = true;
            DataQueryService.GetDataItem<CurrentInpatientAdmission>("CurrentInpatientAdmission", Patient.CurrentAdmissionId.Value.ToString(), false, 5)
                .Subscribe(admissionList =>
                {
                    // Patient is already set at this point, so this assignment only stores the
                    // admission and notifies; the changed command then lets subclasses react.
                    InpatientAdmission = admissionList;
                    InpatientAdmissionChangedCommand.Execute(InpatientAdmission);

                }, ex =>
                {
                    IsBusy = false;
                }, () =>
                {
                    // IsBusy is cleared on completion or on error.
                    IsBusy = false;
                });
        }

        public Person AttendingPhysician
        {
            get { return this.attendingPhysician; }
            set
            {
                this.attendingPhysician = value;
                RaisePropertyChanged(() => AttendingPhysician);
                Validate();
            }
        }

        public ObservableCollection<Person> AttendingPhysicianSearchResults
        {
            get { return this.attendingPhysicianSearchResults; }
            set
            {
                this.attendingPhysicianSearchResults = value;
                RaisePropertyChanged(() => AttendingPhysicianSearchResults);
            }
        }

        public ICommand AttendingPhysicianSearchCommand { get; set; }

        public ICommand InpatientAdmissionChangedCommand { get; private set; }

        protected virtual void ExecuteInpatientAdmissionChangedCommand(CurrentInpatientAdmission inpatientAdmission)
        {

        }
    }
}
