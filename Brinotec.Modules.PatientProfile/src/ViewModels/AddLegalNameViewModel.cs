/*
 * Adds or changes a patient's legal name. Initialize loads the suffix reference list and the proof
 * options, which are filtered to the codes "NL" and "N". When a PatientLegalNameId navigation
 * parameter is present, it also loads that record and splits the stored name into the editable
 * fields. Each name setter rebuilds FullName and revalidates. ExecuteDefaultCommand validates,
 * rejects a full name over 30 characters, then maps this view model onto a change or an add
 * message, depending on whether an existing record with an ID was loaded; on success it publishes
 * a profile-changed event and resets the patient workspace.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using System;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance, so field values from one edit session never
    /// carry into another.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AddLegalNameViewModel : PatientWorkspaceEditViewModel
    {
        #region Member Variables

        private List<EligibilityModifiers> proofList;
        private List<ReferenceData> suffixList;
        private string firstName;
        private string lastName;
        private string mi = null;
        private string suffixId;
        private string documentNumber;
        /// <summary>
        /// Holds 0 until a proof is chosen or loaded, since long defaults to zero.
        /// </summary>
        private long proofProvidedId;
        private string legalNameId;
        /// <summary>
        /// Holds DateTime.MinValue until set by the user or by a loaded record.
        /// </summary>
        private DateTime dateChanged;
        private PatientNameChanges patientsLegalName;

        #endregion

        #region Constructor

        public AddLegalNameViewModel()
        {
            // The Validator is assigned first because the property setters call Validate, which
            // runs against it.
            Validator = new AddLegalNameViewModelValidator();
            SuffixList = new List<ReferenceData>();
        }

        #endregion

        #region Properties

        public List<EligibilityModifiers> ProofList
        {
            get
            {
                return proofList;
            }
            set
            {
                proofList = value;
                RaisePropertyChanged(() => ProofList);
                // Revalidates on every assignment, including the one made when the proof options
                // finish loading in Initialize.
                Validate();
            }
        }

        public List<ReferenceData> SuffixList
        {
            get
            {
                return suffixList;
            }
            set
            {
                suffixList = value;
                RaisePropertyChanged(() => SuffixList);
            }
        }
       
        public ChangePatientLegalName ChangeMessage { get; private set; }

        public AddPatientLegalName AddMessage { get; private set; }

        /// <summary>
        /// Has no change notification of its own; it is recomputed by the FirstName, LastName, Mi
        /// and SuffixId setters through BuildFullName.
        /// </summary>
        public string FullName { get; private set; }

        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                firstName = value;
                RaisePropertyChanged(() => FirstName);
                // FullName is rebuilt before Validate so the validator sees the combined name that
                // includes this new value.
                FullName = BuildFullName();
                Validate();
            }
        }

        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                lastName = value;
                RaisePropertyChanged(() => LastName);
                FullName = BuildFullName();
                Validate();
            }
        }

        public string Mi
        {
            get
            {
                return mi;
            }
            set
            {
                mi = value;
                RaisePropertyChanged(() => Mi);
                FullName = BuildFullName();
                Validate();
            }
        }

        public string SuffixId
        {
            get
            {
                return suffixId;
            }
            set
            {
                suffixId = value;
                RaisePropertyChanged(() => SuffixId);
                FullName = BuildFullName();
                Validate();
            }
        }

        public string DocumentNumber
        {
            get
            {
                return documentNumber;
            }
            set
            {
                documentNumber = value;
                RaisePropertyChanged(() => DocumentNumber);
                Validate();
            }
        }

        public long ProofProvidedId
        {
            get
            {
                return proofProvidedId;
            }
            set
            {
                proofProvidedId = value;
                RaisePropertyChanged(() => ProofProvidedId);
                Validate();
            }
        }

        public string LegalNameId
        {
            get
            {
                return legalNameId;
            }
            set
            {
                legalNameId = value;
                // Unlike most setters here, this one does not revalidate; it only carries the
                // record's ID into the mapped message.
                RaisePropertyChanged(() => LegalNameId);
            }
        }

        public DateTime DateChanged
        {
            get
            {
                return dateChanged;
            }
            set
            {
                dateChanged = value;
                RaisePropertyChanged(() => DateChanged);
                Validate();
            }
        }

        public PatientNameChanges PatientsLegalName 
        {
            get
            {
                return patientsLegalName;
            }
            set
            {
                patientsLegalName = value;
                RaisePropertyChanged(() => PatientsLegalName);
            }
        }

        #endregion

        public override string ToString()
        {
            return "Add Legal Name";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Stays true until every combined source completes; if a source never completes, the
            // busy state is never cleared.
            IsBusy = true;
            // A missing or empty PatientLegalNameId selects the add path in the else branch, which
            // loads only the lists.
            if (navigationContext.Parameters != null && !string.IsNullOrEmpty(navigationContext.Parameters["PatientLegalNameId"]))
            {
                string patientLegalNameId = navigationContext.Parameters["PatientLegalNameId"];

                var legalNameObservable = DataQueryService
                    .GetDataItem<PatientNameChanges>("PatientLegalName", patientLegalNameId.ToString(), true);

                var proofsObservable = DataQueryService
                    .GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all")
                    .Select(x => x.Where(y => y.Code == "NL" || y.Code == "N"));

                // CombineLatest emits only after each source has produced a value, and the array
                // order fixes the indices used below: 0 is the legal name, 1 the proofs and 2 the
                // suffixes.
                Observable.CombineLatest(new IObservable<object>[] { legalNameObservable, proofsObservable, Ref.Suffix })
                    .Subscribe(
                    xlist =>
                    {
                        // assign observable results to viewmodel properties
                        SuffixList = xlist[2] as List<ReferenceData>;
                        ProofList = (xlist[1] as IEnumerable<EligibilityModifiers>).ToList();
                        PatientsLegalName = xlist[0] as PatientNameChanges;
                        
                        if (PatientsLegalName != null)
                        {
                            // Runs through the property setters, so each part found rebuilds
                            // FullName and revalidates, just as a user edit would.
                            ToNameComponents(PatientsLegalName.PatientsNameChangedTo);                            
                            DateChanged = PatientsLegalName.DateChanged;
                            ProofProvidedId = PatientsLegalName.ProofProvided.ID;
                            DocumentNumber = PatientsLegalName.DocumentNumber;
                            LegalNameId = PatientsLegalName.ID;
                        }
                    },
                    () =>
                    {
                        // Tracking starts only after the loaded values are assigned, so filling
                        // the form from the stored record does not count as an edit.
                        BeginDirtyTracking();
                        IsBusy = false;
                    });
            }
            else
            {
                var proofsObservable = DataQueryService
                    .GetCachedDataItems<EligibilityModifiers>("EligibilityModifier/Search", "~all")
                    .Select(x => x.Where(y => y.Code == "NL" || y.Code == "N"));

                // In this branch the indices are reversed compared with the edit branch: 0 is the
                // suffix list and 1 is the proofs.
                Observable.CombineLatest(new IObservable<object>[] { Ref.Suffix, proofsObservable })
                .Subscribe(
                xList =>
                {
                    // assign observable results to viewmodel properties
                    SuffixList = xList[0] as List<ReferenceData>;
                    ProofList = (xList[1] as IEnumerable<EligibilityModifiers>).ToList();                    
                },
                () =>
                {
                    BeginDirtyTracking();
                    IsBusy = false;
                });
            }
        }


        protected override void ExecuteDefaultCommand(object obj)
        {
            // prevent save when input is invalid
            if (!Validate())
            {
                return;
            }

            // make sure full name does not exceed 30 characters
            if (!string.IsNullOrWhiteSpace(FullName) && FullName.Length > 30)
            {
                // Only the upper bound is checked here. For example, "Doe,Jane Q JR" is 13
                // characters and passes. The notification and the completion signal are marshalled
                // onto the dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    RaiseErrorNotification("Name Validation", "Full name must be 3-30 characters in length");
                    if (DefaultCommandCompletedObserver != null)
                    {
                        DefaultCommandCompletedObserver.OnCompleted();
                    }
                });
             
                return;
            }

            // A loaded record with a non-empty ID means an edit; otherwise a new legal name is
            // added, which includes a record that loaded without an ID.
            if (PatientsLegalName != null && !string.IsNullOrEmpty(PatientsLegalName.ID))
            {
                // Change the legal name
                ChangeMessage = new ChangePatientLegalName();
                // AutoMapper copies the matching property values of this view model onto the
                // message, so renaming a property here can silently drop a field from the request.
                Mapper.Map(this, ChangeMessage);

                MessageService.Execute(ChangeMessage).Subscribe(
                        res =>
                        {
                            // Only the first response in the result is inspected.
                            if (res[0].ResponseType == ResponseType.Success)
                            {
                                EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.Legalname));
                                // After a successful save the view model is flagged not to be
                                // kept, and the workspace is reset so that other views reload the
                                // changed profile.
                                KeepAlive = false;
                                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                            }
                            else
                            {
                                // The user-facing text is looked up in the error resources using
                                // the response code as the key.
                                RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                            }
                        },
                        () =>
                        {
                            // The completion observer is signalled whether the save succeeded or
                            // failed.
                            if (DefaultCommandCompletedObserver != null)
                            {
                                DefaultCommandCompletedObserver.OnCompleted();
                            }
                        });
            }
            else
            {
                // Add a legal name
                AddMessage = new AddPatientLegalName();
                Mapper.Map(this, AddMessage);

                MessageService.Execute(AddMessage).Subscribe(
                    res =>
                    {
                        if (res[0].ResponseType == ResponseType.Success)
                        {
                            EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.Legalname));
                            KeepAlive = false;
                            PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        }
                        else
                        {
                            RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                        }
                    },
                    () =>
                    {
                        if (DefaultCommandCompletedObserver != null)
                        {
                            DefaultCommandCompletedObserver.OnCompleted();
                        }
                    });
            }
        }

        #region Helper Methods

        /// <summary>
        /// Produces "Last,First Mi Suffix". For example, LastName "Doe", FirstName "Jane", Mi "Q"
        /// and SuffixId "JR" give "Doe,Jane Q JR". With only FirstName "Jane" set, the result is
        /// ",Jane". The format must stay in step with ToNameComponents, which parses it back.
        /// </summary>
        private string BuildFullName()
        {
            StringBuilder fullName = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(LastName))
            {
                fullName.Append(LastName);
            }
            if (!string.IsNullOrWhiteSpace(FirstName))
            {
                fullName.Append("," + FirstName);
            }
            if (!string.IsNullOrWhiteSpace(Mi))
            {
                fullName.Append(" " + Mi);
            }
            // SuffixId is tested with IsNullOrEmpty rather than IsNullOrWhiteSpace, so a suffix of
            // spaces is still appended.
            if (!string.IsNullOrEmpty(SuffixId))
            {
                fullName.Append(" " + SuffixId);
            }
            // When only whitespace has been appended, for example from a suffix of " " alone, this
            // returns an empty string rather than the spaces.
            if (string.IsNullOrWhiteSpace(fullName.ToString()))
            { return string.Empty; }
            return fullName.ToString();
        }

        /// <summary>
        /// Reverses BuildFullName. For "Doe,Jane Q JR", the comma split gives ["Doe", "Jane Q JR"],
        /// and the space split then gives FirstName "Jane", Mi "Q" and SuffixId "JR".
        /// </summary>
        private void ToNameComponents(string fulName)
        {
            if (fulName == null)
            {
                return;
            }
            string[] words = Regex.Split(fulName, ",");
            // A name containing two or more commas yields three or more parts, and then no field
            // is set at all.
            if (words.Length == 0 || words.Length >= 3)
                return; //not correctly formatted

            LastName = words[0];
            // A name without a comma sets only LastName and leaves the other fields unchanged.
            if (words.Length < 2)
                return;
            // The split is on single spaces, so every space produces a boundary, and the parsed
            // parts depend on the exact spacing written by BuildFullName.
            string[] words2 = Regex.Split(words[1], " ");
            if (words2.Length == 0)
                return; //not correctly formatted
            FirstName = words2[0];
            if (words2.Length > 1)
            {
                Mi = words2[1];
            }
            // Any words after the third space-separated part are ignored.
            if (words2.Length > 2)
            {
                SuffixId = words2[2];
            }

        }

        #endregion
    }
}
