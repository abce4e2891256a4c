/*
 * Edits a bed switch for an inpatient. It loads available beds for the admission's ward, keeps
 * only beds that belong to that ward, and sends a TransferBed message that AutoMapper fills from
 * this view model. Beds and the admission can arrive in either order, so both callbacks filter
 * RoomBeds against the admission's current ward. Dirty tracking starts only after the bed query
 * completes, and the default command sends only a valid, changed form. On success it publishes an
 * inpatient status event, on failure it shows a localized error, and in both cases it closes the
 * popup.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;

    using AutoMapper;

    using FluentValidation;

    using Microsoft.Practices.Prism;

    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Common.Messages;
    using Brinotec.Modules.Adt.Events;
    using Brinotec.Modules.Adt.Messages;
    using Brinotec.Modules.Adt.Resources;
    using Brinotec.Modules.Adt.Shared.Models;
    using Brinotec.Modules.Adt.Validators;
    using CurrentInpatientAdmission = Brinotec.Modules.Adt.Shared.Models.CurrentInpatientAdmission;
    using System;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TransferBedViewModel : AdtInpatientEditViewModelBase
    {
        private ObservableCollection<RoomBed> roomBeds;

        public TransferBedViewModel()
        {
            this.Title = "Switch Beds";
            // The property setters below and the default command each call Validate().
            this.Validator = new TransferBedViewModelValidator();
            // Created empty up front because the bed and admission callbacks add to and remove
            // from this collection rather than replacing it.
            this.RoomBeds = new ObservableCollection<RoomBed>();
            
        }

        public override string ToString()
        {
            return "Transfer Bed";
        }

        public override void Initialize(params object[] args)
        {
            // Busy until the bed query completes; the completion callback clears it.
            this.IsBusy = true;
            base.Initialize(args);
            
            // When no admission is loaded yet, the literal "0" is sent as the ward ID.
            string wardLocationId = this.InpatientAdmission != null ? this.InpatientAdmission.CurrentWardLocation.ID.ToString() : "0";

            // Each delivered batch is appended to RoomBeds. Dirty tracking begins only in the
            // completion callback, after all beds have loaded.
            this.DataQueryService.GetDataItems<RoomBed>("AvailableBeds", wardLocationId).Buffered(500).Subscribe(xList =>
            {
                // Both this and the admission callback change RoomBeds. Beds that arrive after the
                // admission is known are checked against its ward here.
                var admission = this.InpatientAdmission;
                // Example: with the admission on ward 7, a bed listing wards 5 and 7 is kept and a
                // bed listing only ward 5 is dropped. Without an admission, the whole batch is
                // kept.
                this.RoomBeds.AddRange(admission == null ? xList : xList.Where(x => x.Wards.Any(y => y.ID == admission.CurrentWardLocation.ID)).ToList());
                
            }, () =>
            {
                this.IsBusy = false;
                this.BeginDirtyTracking();
            });
        }

        protected override void ExecutePatientSelectedCommand()
        {
            // exit if we've already acquired an admission
            if (this.InpatientAdmission != null)
            {
                return;
            }

            // exit if the patient doesn't possess a valid admission
            if (!this.Patient.CurrentAdmissionId.HasValue)
            {
                return;
            }

            // Busy is cleared by either the error or the completion callback of the admission
            // query.
            this.IsBusy = true;

            this.DataQueryService.GetDataItem<CurrentInpatientAdmission>(
                    "CurrentInpatientAdmission",
                    this.Patient.CurrentAdmissionId.Value.ToString()).Subscribe(admissionList =>
                    {
                        this.InpatientAdmission = admissionList;
                        // Removes beds already added that do not belong to the admission's current
                        // ward. This covers beds that arrived before the admission did.
                        this.RoomBeds.DeleteAll(x => !x.Wards.Any(y => y.ID == this.InpatientAdmission.CurrentWardLocation.ID));
                    }, ex => { this.IsBusy = false; }, () => { this.IsBusy = false; });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Invalid input stops the command first; a valid but unchanged form is not sent
            // either.
            if (!this.Validate())
            {
                return;
            }

            if (!this.IsDirty)
            {
                return;
            }

            this.IsBusy = true;

            var message = new TransferBed();
            // Properties are copied onto the message by the AutoMapper mapping configured for
            // these two types.
            Mapper.Map(this, message);

            // IsBusy is cleared in the completion callback, not in the response handler.
            this.MessageService.Execute(message).Subscribe(resp =>
            {
                // Only the first response entry decides success or failure.
                if (resp[0].ResponseType == ResponseType.Success)
                {
                    // The event carries the patient, ward, bed and admission IDs. RoomBedId is
                    // held as a string and parsed with long.Parse, which throws FormatException on
                    // a non-numeric value.
                    var inpatientStatusChanged = new InpatientStatusChanged()
                    {
                        PatientId = Patient.ID,
                        WardLocationId = InpatientAdmission.CurrentWardLocation.ID,
                        RoomBedId = long.Parse(this.RoomBedId),
                        AdmissionId = InpatientAdmission.ID,
                        IsInpatient = true
                    };
                    this.EventAggregator.Publish(inpatientStatusChanged);
                }
                else
                {
                    string broadcastCode = resp[0].ResponseCode;
                    // The response code is used as a resource key into AdtErrorStrings to get the
                    // message text.
                    this.WorkspaceService.ShowError(this.ToString(), AdtErrorStrings.ResourceManager.GetString(broadcastCode));
                }

                // Closing is posted to the dispatcher and happens on success and failure alike.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.PopupUseCaseService.CloseChildUseCase(this);
                });

                // Tells observers of the default command that it has finished once the response is
                // handled.
                this.DefaultCommandCompletedObserver.OnCompleted();
            }, () => { this.IsBusy = false; });
        }

        public ObservableCollection<RoomBed> RoomBeds
        {
            get
            {
                return this.roomBeds;
            }

            set
            {
                this.roomBeds = value;
                this.RaisePropertyChanged(() => this.RoomBeds);
            }
        }

        #region MessageId

        private string _MessageId;
        public string MessageId
        {
            get { return this._MessageId; }
            set
            {
                this._MessageId = value;
                this.RaisePropertyChanged(() => this.MessageId);
                // Each of these setters raises the change notification and then revalidates, so
                // validation follows every edit.
                this.Validate();
            }
        }

        #endregion

        #region AdmissionId

        private string _AdmissionId;
        public string AdmissionId
        {
            get { return this._AdmissionId; }
            set
            {
                this._AdmissionId = value;
                this.RaisePropertyChanged(() => this.AdmissionId);
                this.Validate();
            }
        }

        #endregion

        #region RoomBedId

        private string _RoomBedId;
        public string RoomBedId
        {
            get { return this._RoomBedId; }
            set
            {
                this._RoomBedId = value;
                this.RaisePropertyChanged(() => this.RoomBedId);
                this.Validate();
            }
        }

        #endregion

        #region TransferDateTime

        /// <summary>
        /// Holds DateTime.MinValue until a value is assigned.
        /// </summary>
        private DateTime _TransferDateTime;
        public DateTime TransferDateTime
        {
            get { return this._TransferDateTime; }
            set
            {
                this._TransferDateTime = value;
                this.RaisePropertyChanged(() => this.TransferDateTime);
                this.Validate();
            }
        }

        #endregion
    }
}
