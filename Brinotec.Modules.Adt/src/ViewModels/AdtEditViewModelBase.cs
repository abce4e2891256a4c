/*
 * Shared base for ADT edit popups: it holds the chosen patient, an edit date, patient search
 * results and the commands that act on them. Setting Datetime or Patient raises change
 * notification and then reruns validation. Leaving the popup, by cancel or by opening the
 * patient's workspace, closes it at once when nothing is dirty and otherwise only after the user
 * confirms. Patient record flags are fetched only when their menu opens, and only active ones are
 * kept. They are reused while they still belong to the current patient. Derived classes react to a
 * picked patient by overriding ExecutePatientSelectedCommand.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using Brinotec.Common.Models;
using Microsoft.Practices.Prism;
using Brinotec.Client.Infrastructure.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using AutoMapper;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Modules.Adt.Model;

namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class AdtEditViewModelBase : PopupValidatingViewModel
    {
        private AdtStateViewModel state;

        private string title;
        private DateTime datetime;
        private DateTime todayDate;
        /// <summary>
        /// Nullable and left unset here; the inpatient subclass sets it to true in its constructor.
        /// </summary>
        protected bool? isInpatient;

        private PatientBanner patient;
        private ObservableCollection<PatientSearch> patientSearchResults;

        private bool isLoading;

        private List<PatientRecordFlag> patientRecordFlags;

        public AdtEditViewModelBase()
        {
            MinPopulateDelay = 500;
            MinPrefixLength = 2;

            // Assigned through the properties so change notification fires; Datetime's setter also
            // runs Validate during construction, and TodayDate keeps only the date part, with the
            // time at midnight.
            Datetime = DateTime.Now;
            TodayDate = DateTime.Today;

            PatientSearchResults = new ObservableCollection<PatientSearch>();

            OpenPatientWorkspaceCommand = new DelegateCommand<object>(OnOpenPatientWorkspace);

            PatientSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecutePatientSearchCommand);
            PatientSelectedCommand = new DelegateCommand(ExecutePatientSelectedCommand);

            PrfMenuOpeningCommand = new DelegateCommand(ExecutePrfMenuOpeningCommand);
        }

        [Import]
        public AdtStateViewModel State
        {
            get { return state; }
            set
            {
                // Initialize is called on the incoming object before it is stored, on every
                // assignment, so a null value throws here.
                value.Initialize();
                state = value;
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public DateTime Datetime
        {
            get { return this.datetime; }
            set
            {
                this.datetime = value;
                RaisePropertyChanged(() => Datetime);
                Validate();
            }
        }

        public DateTime TodayDate
        {
            get { return this.todayDate; }
            set
            {
                this.todayDate = value;
                RaisePropertyChanged(() => TodayDate);
            }
        }

        public PatientBanner Patient
        {
            get { return patient; }
            set
            {
                patient = value;
                RaisePropertyChanged(() => Patient);
                Validate();
            }
        }

        public ObservableCollection<PatientSearch> PatientSearchResults
        {
            get { return this.patientSearchResults; }
            set
            {
                this.patientSearchResults = value;
                RaisePropertyChanged(() => PatientSearchResults);
            }
        }

        public ICommand PatientSearchCommand { get; set; }

        public ICommand PatientSelectedCommand { get; set; }
        /// <summary>
        /// Empty hook run when PatientSelectedCommand fires; the inpatient subclass overrides it to
        /// load the current admission.
        /// </summary>
        protected virtual void ExecutePatientSelectedCommand()
        {

        }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }
        public ICommand OpenPatientWorkspaceCommand { get; set; }

        protected virtual void OnOpenPatientWorkspace(object obj)
        {
            // Anything that is not a PatientBanner, including null, makes the command do nothing.
            PatientBanner pt = obj as PatientBanner;

            if (pt == null)
                return;
            
            //Warn that we'll close the popup and if they confirm move on.
            if (IsDirty)
            {
                ConfirmationRequest.Raise(ConfirmationItem, conf =>
                {
                    if (!conf.Confirmed)
                        return;

                    // The popup is closed before the workspace is opened, and neither happens if
                    // the user declines; the workspace callback ignores its result.
                    PopupUseCaseService.CloseChildUseCase(this);

                    PatientWorkspaceService.OpenPatientWorkspace(pt.ID, r => { });
                });
            }
            else
            {
                //Close the parent popup
                PopupUseCaseService.CloseChildUseCase(this);
                //Open the patient workspace
                PatientWorkspaceService.OpenPatientWorkspace(pt.ID, r => { }); 
            }
        }

        public ICommand PrfMenuOpeningCommand { get; set; }

        protected virtual void ExecutePrfMenuOpeningCommand()
        {
            //If we already have loaded records for the current patient then don't load them again.
            if (Patient != null && PatientRecordFlags != null && PatientRecordFlags.Any() && PatientRecordFlags.First().Patient.ID == Patient.ID)
                return;

            // Reached when the cached list is null, empty or belongs to another patient; an empty
            // result from an earlier load is never treated as cached, so the query reruns each
            // time the menu opens.
            IsLoading = true;
            // Flags are collected here and published as one list only when the stream completes,
            // so PatientRecordFlags changes once per load rather than once per item.
            List<PatientRecordFlag> tempList = new List<PatientRecordFlag>();

            DataQueryService.GetDataItems<PatientRecordFlag>("PatientRecordFlags", this.Patient.ID)
                .Where(x => x.Active == true)
                .Subscribe(x =>
                {
                    tempList.Add(x);
                }, () =>
                {
                    // Replaces the list wholesale; the loading flag is cleared only in this
                    // completion callback.
                    PatientRecordFlags = tempList;
                    IsLoading = false;
                });
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public List<PatientRecordFlag> PatientRecordFlags
        {
            get { return this.patientRecordFlags; }
            set
            {
                this.patientRecordFlags = value;
                RaisePropertyChanged(() => PatientRecordFlags);
            }
        }

        /// <summary>
        /// Same confirm-if-dirty rule as opening the workspace: a declined confirmation keeps the
        /// popup open with its edits.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (IsDirty)
            {
                ConfirmationRequest.Raise(ConfirmationItem, conf =>
                {
                    if (conf.Confirmed)
                        PopupUseCaseService.CloseChildUseCase(this);
                });
            }
            else
                PopupUseCaseService.CloseChildUseCase(this);
        }
    }
}
