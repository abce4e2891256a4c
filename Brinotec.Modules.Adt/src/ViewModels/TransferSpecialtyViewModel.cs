/*
 * Edits and submits a change of an inpatient's treating specialty from a dialog. The user picks a
 * specialty through an auto-complete search limited to admitting specialties and enters a
 * diagnosis, and each of these setters revalidates. On the default command, the view model is
 * mapped onto a TransferSpecialty message and sent through the message service. A success
 * publishes InpatientStatusChanged for the admission, a failure shows a localized error, and the
 * dialog closes either way. Dirty tracking starts in Initialize, and nothing is sent until the
 * form validates and has changed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Validators;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Treating specialty change of an inpatient (TransferSpecialty), with the attending physician
    /// who takes the patient over. One instance per opened dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TransferSpecialtyViewModel : AdtInpatientEditViewModelBase
    {
        private string _MessageId;
        private string _Diagnosis;
        private ObservableCollection<FacilityTreatingSpecialty> facilityTreatingSpecialties;
        private FacilityTreatingSpecialty selectedFacilityTreatingSpecialty;

        /// <summary>
        /// The validator is assigned before any property can call Validate, and an empty hit list
        /// is created for the search command to fill.
        /// </summary>
        public TransferSpecialtyViewModel()
        {
            Title = "Treating Specialty Change";
            Validator = new TransferSpecialtyViewModelValidator();
            FacilityTreatingSpecialties = new ObservableCollection<FacilityTreatingSpecialty>();
            FacilityTreatingSpecialtiesSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteFacilityTreatingSpecialtiesSearchCommand);
            FtsSelectedItemCommand = new DelegateCommand<FacilityTreatingSpecialty>(OnFtsSelectedItemCommand);
        }

        /// <summary>
        /// Asks the view to forget the specialty box's last search text (the box is not bound to
        /// it).
        /// </summary>
        public event EventHandler RequestClearLastSearch;

        /// <summary>
        /// Base initialization runs first and dirty tracking begins after it, so IsDirty is judged
        /// against the state Initialize leaves behind.
        /// </summary>
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            BeginDirtyTracking();
        }

        /// <summary>
        /// Also serves as the title of the error box that ExecuteDefaultCommand shows.
        /// </summary>
        public override string ToString()
        {
            return "Treating Specialty Change";
        }

        public ObservableCollection<FacilityTreatingSpecialty> FacilityTreatingSpecialties
        {
            get { return facilityTreatingSpecialties; }
            set
            {
                facilityTreatingSpecialties = value;
                RaisePropertyChanged(() => FacilityTreatingSpecialties);
            }
        }

        public FacilityTreatingSpecialty SelectedFacilityTreatingSpecialty
        {
            get { return selectedFacilityTreatingSpecialty; }
            set
            {
                selectedFacilityTreatingSpecialty = value;
                RaisePropertyChanged(() => SelectedFacilityTreatingSpecialty);
                // Validation runs after the change is raised, so the validator sees the new
                // selection, including the null set when the box is cleared.
                Validate();
            }
        }

        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
            }
        }

        public string Diagnosis
        {
            get { return _Diagnosis; }
            set
            {
                _Diagnosis = value;
                RaisePropertyChanged(() => Diagnosis);
                // Like the selected specialty, every edit of the diagnosis revalidates at once.
                Validate();
            }
        }

        public ICommand FacilityTreatingSpecialtiesSearchCommand { get; private set; }

        public ICommand FtsSelectedItemCommand { get; private set; }

        /// <summary>
        /// Admitting treating specialties only (GET FacilityTreatingSpecialty/SearchADT/{text}).
        /// </summary>
        private void ExecuteFacilityTreatingSpecialtiesSearchCommand(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<FacilityTreatingSpecialty>("FacilityTreatingSpecialty", "SearchADT", SearchResults.Text(args)), args, FacilityTreatingSpecialties);
        }

        /// <summary>
        /// A cleared box clears the selection and the box's remembered text.
        /// </summary>
        private void OnFtsSelectedItemCommand(FacilityTreatingSpecialty item)
        {
            // Only a cleared box is handled here. A null item, or one whose ID is null, empties
            // the selection through its setter and asks the view to drop its remembered text; a
            // real pick changes nothing in this method.
            if (item == null || item.ID == null)
            {
                SelectedFacilityTreatingSpecialty = null;
                if (RequestClearLastSearch != null)
                {
                    RequestClearLastSearch(this, EventArgs.Empty);
                }
            }
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // The || is evaluated left to right, so Validate always runs and refreshes the errors,
            // while a valid but unchanged form still returns without sending.
            if (!Validate() || !IsDirty)
            {
                return;
            }

            IsBusy = true;
            var message = new TransferSpecialty();
            // The configured AutoMapper map fills the message from this view model's state.
            Mapper.Map(this, message);

            // The second callback clears IsBusy when the response stream completes.
            MessageService.Execute(message).Subscribe(resp =>
            {
                // Only the first response in the reply is inspected.
                if (resp[0].ResponseType == ResponseType.Success)
                {
                    // Ward and room-bed IDs fall back to 0 when the admission has no current ward
                    // or bed.
                    EventAggregator.Publish(new InpatientStatusChanged
                    {
                        PatientId = Patient.ID,
                        WardLocationId = InpatientAdmission.CurrentWardLocation != null ? InpatientAdmission.CurrentWardLocation.ID : 0,
                        RoomBedId = InpatientAdmission.CurrentRoomBed != null ? InpatientAdmission.CurrentRoomBed.ID : 0,
                        AdmissionId = InpatientAdmission.ID,
                        IsInpatient = true
                    });
                }
                else
                {
                    // The response code is looked up in AdtErrorStrings; a code with no entry is
                    // shown as the raw code itself.
                    WorkspaceService.ShowError(ToString(), AdtErrorStrings.ResourceManager.GetString(resp[0].ResponseCode) ?? resp[0].ResponseCode);
                }

                // The close is queued on the UI dispatcher rather than run inline, and it is
                // queued after both success and failure.
                Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                DefaultCommandCompletedObserver.OnCompleted();
            }, () => IsBusy = false);
        }
    }
}
