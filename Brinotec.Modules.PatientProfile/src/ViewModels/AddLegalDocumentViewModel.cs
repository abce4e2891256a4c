/*
 * Drives a form that adds a legal document to a patient's profile or edits an existing one.
 * Initialize loads the eligibility modifiers coded "L" or "NL" into DocumentList. When navigation
 * carries a PatientLegalDocId, it also loads that record and maps it onto this view model's
 * properties. Whether PatientsLegalDocs is set then decides the save path: ExecuteDefaultCommand
 * sends a change message when it is set and an add message otherwise. On success both paths
 * publish a profile-changed event and reset the patient workspace; on failure they show an error
 * message looked up from resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using AutoMapper;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Validators;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Resources;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// MEF NonShared creation gives each import its own instance, so form state is not shared
    /// between opened editors.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AddLegalDocumentViewModel : PatientWorkspaceEditViewModel
    {
        #region Fields
        /// <summary>
        /// Holds only the "L" and "NL" modifiers offered as document choices; in edit mode
        /// LegalDocumentList keeps the full unfiltered set.
        /// </summary>
        private List<EligibilityModifiers> documentList;
        private List<EligibilityModifiers> legaldocumentList;
        private string document;
        private DateTime? effectiveDate;
        private DateTime? endDate;
        private DateTime? dateAddedToFile;
        private long legalDocumentId;
        private PatientsLegalDocs patientsLegalDocs;
        #endregion

        /// <summary>
        /// Last message built by ExecuteDefaultCommand on the edit path; AddMessage below plays the
        /// same role for the add path.
        /// </summary>
        public ChangePatientLegalDocument ChangeMessage { get; private set; }

        public AddPatientLegalDocument AddMessage { get; private set; }
        public AddLegalDocumentViewModel()
        {
            // Set before any property setter runs, since each editable setter calls Validate.
            Validator = new AddLegalDocumentViewModelValidator();
            // Both lists start empty so the later Concat and AddRange calls have a list to append
            // to.
            DocumentList = new List<EligibilityModifiers>();
            LegalDocumentList = new List<EligibilityModifiers>();
        }

        #region Public Properties

        public List<EligibilityModifiers> DocumentList
        {
            get { return documentList; }
            set
            {
                documentList = value;
                RaisePropertyChanged(() => DocumentList);
            }
        }

        public List<EligibilityModifiers> LegalDocumentList
        {
            get { return legaldocumentList; }
            set
            {
                legaldocumentList = value;
                RaisePropertyChanged(() => LegalDocumentList);
            }
        }

        public string Document
        {
            get { return document; }
            set
            {
                document = value;
                RaisePropertyChanged(() => Document);
                // Revalidates on every change so the validation state follows the user's edits;
                // the other editable setters do the same.
                Validate();
            }
        }

        public DateTime? EffectiveDate
        {
            get { return effectiveDate; }
            set
            {
                effectiveDate = value;
                RaisePropertyChanged(() => EffectiveDate);
                Validate();
            }
        }

        public DateTime? EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                RaisePropertyChanged(() => EndDate);
                Validate();
            }
        }

        public DateTime? DateAddedToFile
        {
            get { return dateAddedToFile; }
            set
            {
                dateAddedToFile = value;
                RaisePropertyChanged(() => DateAddedToFile);
                Validate();
            }
        }

        public long LegalDocumentId
        {
            get { return legalDocumentId; }
            set
            {
                legalDocumentId = value;
                RaisePropertyChanged(() => LegalDocumentId);
                Validate();
            }
        }

        public PatientsLegalDocs PatientsLegalDocs
        {
            get { return patientsLegalDocs; }
            set
            {
                patientsLegalDocs = value;
                RaisePropertyChanged(() => PatientsLegalDocs);
            }
        }

        #endregion

        /// <summary>
        /// Also used as the title of the error notifications raised below.
        /// </summary>
        public override String ToString()
        {
            return "Add Legal Document";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Cleared in both the success and the error callbacks of whichever load path runs.
            IsBusy = true;

            // A non-empty PatientLegalDocId means edit mode; without it the form starts empty in
            // add mode.
            if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientLegalDocId"]))
            {
                string patientLegalDocId = navigationContext.Parameters["PatientLegalDocId"];
                var dataItem = DataQueryService.GetDataItem<PatientsLegalDocs>("PatientLegalDocs", patientLegalDocId.ToString(), true, 5);
                var eligibilityModifiers = DataQueryService.GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all", false, 480);

                // CombineLatest emits only once both sources have produced a value, and its list
                // keeps source order, so index 0 is the legal document and index 1 is the modifier
                // list.
                Observable.CombineLatest<object>(dataItem, eligibilityModifiers)
                .Subscribe(
                    xlist =>
                    {
                        LegalDocumentList = xlist[1] as List<EligibilityModifiers>;
                        // For example, modifiers with codes L, NL and X add two entries; assigning
                        // a new list makes the setter raise its change notification.
                        DocumentList = DocumentList.Concat(LegalDocumentList.Where(x => (x.Code == "L" || x.Code == "NL"))).ToList();
                        PatientsLegalDocs = xlist[0] as PatientsLegalDocs;
                        // A null result from the cast leaves the fields unset and skips mapping.
                        if (PatientsLegalDocs != null)
                        {
                            Mapper.Map(PatientsLegalDocs, this);
                        }
                        // Called only after the lists and mapped values are in place, so those
                        // assignments happen before tracking starts.
                        BeginDirtyTracking();
                        IsBusy = false;
                    },
                    ex =>
                    {
                        IsBusy = false;
                        RaiseErrorNotification(ToString(), ex.Message);
                    });
            }
            else
            {
                // In add mode only the modifier list is fetched; there is no record to map.
                DataQueryService.GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all", false, 480)
                .Select(x => x.Where(y => y.Code == "L" || y.Code == "NL"))
                .Subscribe(DocumentList.AddRange, ex =>
                {
                    IsBusy = false;
                    RaiseErrorNotification(ToString(), ex.Message);
                }, () =>
                {
                    // Copying into a new list makes the setter raise the notification once all
                    // batches have arrived.
                    DocumentList = DocumentList.ToList();
                    BeginDirtyTracking();
                    IsBusy = false;
                });
            }
        }

        #region Private Methods
      
        protected override void ExecuteDefaultCommand(object obj)
        {
            
            // Stops without sending anything when the fields fail validation.
            if (!Validate()) return;

            // Only the edit path of Initialize sets this, so a non-null value means an existing
            // record is being updated.
            if (PatientsLegalDocs != null)
            {
                ChangeMessage = new ChangePatientLegalDocument();
                Mapper.Map(this, ChangeMessage);
                // The record identifier is taken from the loaded record rather than the mapped
                // properties, and is sent as a string.
                ChangeMessage.PatientLegalDocumentId = PatientsLegalDocs.ID.ToString();
                MessageService.Execute(ChangeMessage)
                            .Subscribe(res =>
                            {
                                // Only the first response decides success.
                                if (res[0].ResponseType == ResponseType.Ok)
                                {
                                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.AddLegalDocument));
                                    // After a successful save, marks this view model as not to be
                                    // kept alive, before the workspace is reset.
                                    KeepAlive = false;
                                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                                }
                                else
                                {
                                    // ResponseCode is used as the key into the error string
                                    // resources to get the message shown.
                                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                                }
                            }, () =>
                            {
                                // Signals completion whatever the response type was, once the
                                // message stream ends.
                                if (DefaultCommandCompletedObserver != null)
                                    DefaultCommandCompletedObserver.OnCompleted();
                            });

            }
            else
            {
                // With no loaded record, the form's values are mapped into a new add message, and
                // no identifier is set.
                AddMessage = new AddPatientLegalDocument();
                Mapper.Map(this, AddMessage);
                MessageService.Execute(AddMessage)
                    .Subscribe(res =>
                    {
                        if (res[0].ResponseType == ResponseType.Ok)
                        {
                            EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.AddLegalDocument));
                            KeepAlive = false;
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);

                        }
                        else
                        {
                            RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                        }
                    }, () =>
                    {
                        if (DefaultCommandCompletedObserver != null)
                            DefaultCommandCompletedObserver.OnCompleted();
                    });
            }



        }
        
        #endregion
    }

}
