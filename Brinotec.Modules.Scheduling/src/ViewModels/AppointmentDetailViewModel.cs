/*
 * Backs a popup that shows one scheduled appointment and lets the user edit only its free-text
 * other information. Initialize copies the patient, other info and clinic from the chosen
 * appointment, reads the clinic's permission from State.Resources, builds the title, picks which
 * status sections and labels to show, and then starts dirty tracking. The default command
 * validates, sends one ChangeAppointmentOtherInfo message and closes the popup when the response
 * arrives. Cancel and opening the patient workspace both ask for confirmation first when there are
 * unsaved edits.
 */
using System;
using FluentValidation;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Validators;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using Brinotec.Common.Models;
using System.Reactive.Linq;
using Brinotec.Modules.Scheduling.Resources;

namespace Brinotec.Modules.Scheduling.ViewModels
{
	/// <summary>
	/// NonShared makes MEF create a new instance for each import, so every popup has its own
	/// appointment and dirty state.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class AppointmentDetailViewModel : ScheduleEditViewModelBase
	{
        private bool showNoShowCancelInfo;

        /// <summary>
        /// Initialize sets this to true only for the Cancelled, ConsultantCancelled and NoShow
        /// statuses.
        /// </summary>
        public bool ShowNoShowCancelInfo
        {
            get { return showNoShowCancelInfo; }
            set { showNoShowCancelInfo = value; RaisePropertyChanged(() => ShowNoShowCancelInfo); }
        }

        private bool showCheckOutInfo;

        public bool ShowCheckOutInfo
        {
            get { return showCheckOutInfo; }
            set { showCheckOutInfo = value; RaisePropertyChanged(() => ShowCheckOutInfo); }
        }

        private bool showCheckInInfo;

        public bool ShowCheckInInfo
        {
            get { return showCheckInInfo; }
            set { showCheckInInfo = value; RaisePropertyChanged(() => ShowCheckInInfo); }
        }

        private bool canUserModifyAppointments;

        /// <summary>
        /// Stays false when no clinic resource matches the appointment's clinic.
        /// </summary>
        public bool CanUserModifyAppointments
        {
            get { return canUserModifyAppointments; }
            set { canUserModifyAppointments = value; RaisePropertyChanged(() => CanUserModifyAppointments); }
        }

		/// <summary>
		/// The three label properties are set only for the cancel and no-show statuses; for other
		/// statuses they keep their previous values, which are null on a new instance.
		/// </summary>
		private string noShowCancelTimeLabel;

        public string NoShowCancelTimeLabel
		{
            get { return noShowCancelTimeLabel; }
            set { noShowCancelTimeLabel = value; RaisePropertyChanged(() => NoShowCancelTimeLabel); }
		}

        private string noShowCanceledByLabel;

        public string NoShowCanceledByLabel
        {
            get { return noShowCanceledByLabel; }
            set { noShowCanceledByLabel = value; RaisePropertyChanged(() => NoShowCanceledByLabel); }
        }

        private string cancellationNoShowRemarksLabel;

        public string CancellationNoShowRemarksLabel
        {
            get { return cancellationNoShowRemarksLabel; }
            set { cancellationNoShowRemarksLabel = value; RaisePropertyChanged(() => CancellationNoShowRemarksLabel); }
        }       
          
        public AppointmentDetailViewModel()
		{
			// The validator is set here so that the Validate call made by the OtherInfo setter
			// during Initialize already has one to use.
			this.Validator = new AppointmentDetailViewModelValidator();
		}

		private Appointment appointment;

        public Appointment Appointment
        {
            get { return appointment; }
            set      
            { 
                appointment = value; 
                RaisePropertyChanged(() => Appointment);                
            }
        }    

        private string otherInfo;

        public string OtherInfo
        {
            get { return otherInfo; }
            set
            {
                otherInfo = value;
                RaisePropertyChanged(()=> OtherInfo);
                // Runs on every assignment, including the one in Initialize, which happens before
                // dirty tracking begins.
                Validate();
            }
        }

        /// <summary>
        /// Has no change notification, because it is only read when the save message is built.
        /// </summary>
        public string ClinicId { get; set; }

        public override void Initialize(params object[] args)
        {            
            // IsBusy and SetDefaultFocus are held while the fields are filled and are restored at
            // the end of the method.
            IsBusy = true;
            SetDefaultFocus = false;

            // args[0] must be a ScheduleViewAppointment and args[1] a boxed bool, or the casts
            // throw.
            var appointment = (ScheduleViewAppointment)args[0];

            // Pushes the caller's flag into the observer that controls whether the default command
            // can run.
            DefaultCommadCanExecuteObserver.OnNext((bool)args[1]);            
            Appointment = appointment.AppointmentData;
            Patient = Appointment.Patient; 
            OtherInfo = Appointment.Other;            
            ClinicId = Appointment.ClinicId;
            // Takes the first resource whose hospital location ID equals the clinic id; with no
            // match, the user cannot modify appointments.
            var clinicResource = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == this.ClinicId);
            this.CanUserModifyAppointments = clinicResource == null ? false : clinicResource.CanModifyAppointments;

            // The start is formatted with "g" (short date and time) and the end with a short time
            // only, because both fall on the same appointment day.
            Title = "Appointment Detail - " + Appointment.Clinic.Name + " (" +
                            appointment.Start.ToString("g") + "-" + appointment.End.ToShortTimeString() + ")";           

            // A status not listed here leaves all three Show flags as they were.
            switch (Appointment.BrinotecStatus)
            {
                case BrinotecStatus.NotArrived:
                    ShowCheckInInfo = false;
                    ShowCheckOutInfo = false;
                    ShowNoShowCancelInfo = false;
                    break;
                case BrinotecStatus.CheckedIn:
                    ShowCheckInInfo = true;
                    ShowCheckOutInfo = false;
                    ShowNoShowCancelInfo = false;
                    break;
                case BrinotecStatus.CheckedOut:
                    ShowCheckInInfo = true;
                    ShowCheckOutInfo = true;
                    ShowNoShowCancelInfo = false;
                    break;
                case BrinotecStatus.Cancelled:
                case BrinotecStatus.ConsultantCancelled:
                    ShowCheckInInfo = false;
                    ShowCheckOutInfo = false;
                    ShowNoShowCancelInfo = true;
                    NoShowCanceledByLabel = "Canceled By";
                    NoShowCancelTimeLabel = "Cancel Time";
                    CancellationNoShowRemarksLabel = "Cancellation Remarks";
                    break;
                case BrinotecStatus.NoShow:
                    ShowCheckInInfo = false;
                    ShowCheckOutInfo = false;
                    ShowNoShowCancelInfo = true;
                    NoShowCanceledByLabel = "No-Show By";
                    NoShowCancelTimeLabel = "No-Show Time";
                    CancellationNoShowRemarksLabel = "No-Show Remarks";
                    break;
            }

            IsBusy = false;
            SetDefaultFocus = true;
            // Started last so that the assignments made during setup are not counted as user
            // edits.
            BeginDirtyTracking();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // When validation fails, no message is sent and the popup stays open.
            if(!Validate())                            
                return;    
        
            IsBusy = true;
            var msg = new ChangeAppointmentOtherInfo()
            {
                PatientId = Patient.ID,
                AppointmentId = Appointment.ID,
                AppointmentDateTime = Appointment.AppointmentDateTime,
                ClinicId = ClinicId,
                OtherInfo = OtherInfo
            };

            // Only one message is sent, so resp[0] is its response.
            MessageService.Execute(new List<IMessage>() { msg}.ToArray())
                .Subscribe(resp =>
                {
                    IsBusy = false;
                    // On failure the response code is used as a key into SchedulingErrorStrings,
                    // and the popup still closes after the error is shown.
                    if (resp[0].ResponseType != ResponseType.Success)
                    {
                        string respCode = resp[0].ResponseCode;
						WorkspaceService.ShowError(this.ToString(), SchedulingErrorStrings.ResourceManager.GetString(respCode));
                    }
                    // The close is queued on the UI dispatcher, and afterwards the completed
                    // observer is signalled.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    DefaultCommandCompletedObserver.OnCompleted();
                },
                    () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
			// With unsaved edits the popup closes only when the user confirms; otherwise it closes
			// at once.
			if (IsDirty) {
				ConfirmationRequest.Raise (ConfirmationItem, conf => {
					if (conf.Confirmed) {
						PopupUseCaseService.CloseChildUseCase (this);
					}
				});
			} else {
                PopupUseCaseService.CloseChildUseCase(this);
			}
        }

        protected override void OnOpenPatientWorkspace(object obj)
        {			
			// Any argument that is not a PatientBanner is ignored.
			var pt = obj as PatientBanner;
			if (pt == null)
				return;

			// With unsaved edits, a confirmation closes the popup and then opens the patient's
			// workspace.
			if (this.IsDirty) {
				ConfirmationRequest.Raise (ConfirmationItem, conf => {
					if (conf.Confirmed) {				
						PopupUseCaseService.CloseChildUseCase (this);
						PatientWorkspaceService.OpenPatientWorkspace(pt.ID, r => { });
					}
				});
			} else {
				// When six or more tiles are open and this patient is not among them, only a
				// warning is shown and the popup stays open. For example, with six open tiles that
				// include this patient, the workspace opens.
				if (PatientWorkspaceService.OpenPatientTiles.Count >= 6 && !PatientWorkspaceService.OpenPatientTiles.ContainsKey(pt.ID))
				{
					ConfirmationRequest.Raise(new Confirmation
					{
						Content = ConfirmationStrings.PatientLimit,
						Title = "Patient Limit Warning"
					}, (conf) => { });
				}
				else
				{
					PopupUseCaseService.CloseChildUseCase(this);
					PatientWorkspaceService.OpenPatientWorkspace(pt.ID, r => { });					
				}
			}
        }
	}	
}
