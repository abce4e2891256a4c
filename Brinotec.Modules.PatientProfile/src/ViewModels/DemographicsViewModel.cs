/*
 * Shows one patient's demographics and opens the screens that edit them or show their history.
 * ExecuteLoadCommand hands each load to LoadData, which asks DataQueryService for the patient's
 * PatientDemographics record. OnPatientProfileChanged requests a fresh load through
 * DataLoadCommand when a part of the profile shown here changes. Each record that arrives is
 * assigned to Demographics, whose setter derives the short display strings the other properties
 * expose. LoadData then builds InternetAccessString and publishes whether the patient has notes.
 * IsBusy is held for the length of the load, and every command handler does nothing until a record
 * has arrived.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;
using NLog;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Exported to MEF with a non-shared creation policy, so each import gets its own instance with
    /// its own loaded record and commands.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DemographicsViewModel : PatientScopedViewModel
    {
        private readonly Logger logger;
        /// <summary>
        /// Last record received from LoadData. It is null until the first load delivers one, and
        /// every command handler checks it before opening a screen.
        /// </summary>
        private PatientDemographics demographics;
        private string patientEligibilityReasons;
        private string patientEligibilityReasonsTooltip;
        /// <summary>
        /// A parenthesised, comma-separated list such as "(Home, Library)", built by the
        /// Demographics setter. InternetAccessString is a separate YES/NO text built in LoadData.
        /// </summary>
        private string internetAccessMethods;
        private string internetAccessString;
        private string locationOfHome;
        private string rxPatientResidence;
        private string phrAccess;
        private DateTime phrAccessDate;
        private string phrHandout;

        /// <summary>
        /// Builds every command once, and the handlers ignore their parameter. InternetAccessString
        /// starts as an empty string rather than null until LoadData sets it.
        /// </summary>
        public DemographicsViewModel()
        {
            logger = LogManager.GetCurrentClassLogger();
            EditPersonalDetailCommand = new DelegateCommand<object>(OnEditPersonalDetail);
            EditAddressCommand = new DelegateCommand<object>(OnEditAddressDetail);
            ViewCommunityHistoryCommand = new DelegateCommand(OnViewCommunityHistory);
            EditEmergencyContactCommand = new DelegateCommand<object>(OnEditEmergencyContact);
            EditLanguageCommand = new DelegateCommand<object>(OnEditLanguage);
            EditSogiCommand = new DelegateCommand<object>(OnEditSogi);
            EditInternetAccessCommand = new DelegateCommand<object>(OnEditInternetAccess);
            ViewAddressHistoryCommand = new DelegateCommand(OnViewAddressHistory);
            // This is the only command with a can-execute check, and CanEditPhrAccess returns
            // true, so the command is always enabled.
            EditPhrAccessCommand = new DelegateCommand<object>(OnEditPhrAccess, CanEditPhrAccess);
            InternetAccessString = "";
        }

        /// <summary>
        /// The base handler runs first. A reload that bypasses the cache follows only for changes
        /// to demographics, address, eligibility modifier, language preference or internet access.
        /// Any other kind of change causes no reload here.
        /// </summary>
        public override void OnPatientProfileChanged(PatientProfileChangedEvent profileChanged)
        {
            base.OnPatientProfileChanged(profileChanged);
            switch (profileChanged.DataChanged)
            {
                case ProfileData.Demographics:
                case ProfileData.DemographicsAddress:
                case ProfileData.EligibilityModifier:
                case ProfileData.LanguagePreference:
                case ProfileData.InternetAccessQuestion:
                    DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
                    break;
            }
        }

        #region Properties

        /// <summary>
        /// Storing a record also recomputes the display strings below from it. The setter expects a
        /// non-null record, because the lines after the notification read its members directly.
        /// </summary>
        public PatientDemographics Demographics
        {
            get { return demographics; }
            set
            {
                demographics = value;
                RaisePropertyChanged(() => Demographics);
                // A null or empty location is passed through as it is. A longer location is cut at
                // 110 characters, so one of 150 characters becomes its first 110 plus " ....", 115
                // in all.
                if (string.IsNullOrEmpty(Demographics.LocationOfHome))
                {
                    LocationOfHome = Demographics.LocationOfHome;
                }
                else
                {
                    LocationOfHome = Demographics.LocationOfHome.Length > 110
                                         ? Demographics.LocationOfHome.Substring(0, 110) + " ...."
                                         : LocationOfHome = Demographics.LocationOfHome;
                }

                // Together these two checks leave the residence as the address's text when there
                // is one, and as an empty string when there is no address or no text; it is never
                // set to null here.
                if (Demographics.Address == null || (string.IsNullOrEmpty(Demographics.Address.RxPatientResidence)))
                {
                    RxPatientResidence = string.Empty;
                }

                if (Demographics.Address != null && !string.IsNullOrEmpty(Demographics.Address.RxPatientResidence))
                {
                    RxPatientResidence = Demographics.Address.RxPatientResidence;
                }

                // Only a non-empty list of access methods rewrites InternetAccessMethods.
                if (Demographics.InternetAccessQuestion != null &&
                    Demographics.InternetAccessQuestion.InternetAccessMethod != null
                    && Demographics.InternetAccessQuestion.InternetAccessMethod.Count > 0)
                {
                    // The text is seeded with "(" and each method appends itself plus ", ". Home
                    // and Library give "(Home, Library, ", and the next two lines drop the final
                    // ", " and close it as "(Home, Library)".
                    string accessMethods = Demographics.InternetAccessQuestion.InternetAccessMethod.Aggregate("(",
                                                                                                             (current,
                                                                                                              accessMethod
                                                                                                                  ) =>
                                                                                                             current +
                                                                                                             accessMethod +
                                                                                                             ", ");
                    accessMethods = accessMethods.Remove(accessMethods.Length - 2, 2);
                    accessMethods = accessMethods + ")";
                    InternetAccessMethods = accessMethods;
                }

                // Reasons whose EligibilityModifier is null are skipped, so the text may name
                // fewer reasons than the collection holds.
                if (Demographics.EligibilityModifierReason != null && Demographics.EligibilityModifierReason.Count > 0)
                {
                    string eligibilityModifers = Demographics.EligibilityModifierReason
                        .Where(reason => reason.EligibilityModifier != null).Aggregate("(",
                                                                                       (current, reason) =>
                                                                                       current + reason.EligibilityModifier.Name + ", ");

                    // If every reason was skipped the string is just "(", and there is no ", " to
                    // remove.
                    if (eligibilityModifers.Length > 1)
                        eligibilityModifers = eligibilityModifers.Remove(eligibilityModifers.Length - 2, 2);
                    eligibilityModifers = eligibilityModifers + ")";
                    // The tooltip always gets the full list; the short text is cut only when the
                    // list runs past 70 characters.
                    PatientEligibilityReasonsTooltip = eligibilityModifers;
                    if (eligibilityModifers.Length > 70)
                    {
                        // A 90-character list shows 70 characters plus " ....", 75 in all. Lists
                        // of 70 or fewer are shown whole.
                        PatientEligibilityReasons = eligibilityModifers.Substring(0, 70) + " ....";
                    }
                    else
                    {
                        PatientEligibilityReasons = eligibilityModifers;
                    }
                }

                // PHR access shows the most recent entry as YES or NO, followed by its date in
                // MM/dd/yyyy form. With no history the text is cleared to null.
                if (Demographics.PhrAccessHistory != null && Demographics.PhrAccessHistory.Count > 0)
                {
                    // Entries are sorted by newest date first and, among entries on the same date,
                    // by highest ID first. The second OrderByDescending on the date keeps that tie
                    // order because LINQ ordering is stable, so the pick is the latest date with
                    // the highest ID.
                    var orderedPhrAccessHistory =
                        Demographics.PhrAccessHistory.OrderByDescending(x => x.PhrAccessDate).ThenByDescending(x => x.ID);
                    var latestPhrAccess = orderedPhrAccessHistory.OrderByDescending(x => x.PhrAccessDate).FirstOrDefault();
                    if (latestPhrAccess != null)
                    {
                        PhrAccess = latestPhrAccess.Access ? "YES" : "NO";
                        PhrAccess = PhrAccess + " on " + latestPhrAccess.PhrAccessDate.ToString("MM/dd/yyyy");
                    }
                    else
                    {
                        var latestPhrAccessEntered = orderedPhrAccessHistory.FirstOrDefault();
                        if (latestPhrAccessEntered != null)
                        {
                            PhrAccess = latestPhrAccessEntered.Access ? "YES" : "NO";
                            PhrAccess = PhrAccess + " on " + latestPhrAccessEntered.PhrAccessDate.ToString("MM/dd/yyyy");
                        }
                    }
                }
                else
                {
                    this.PhrAccess = null;
                }

                // The handout text only ever reads YES, with the latest handout date. With no
                // history it is cleared to null.
                if (Demographics.PhrHandoutHistory != null && Demographics.PhrHandoutHistory.Any())
                {
                    var latestPhrHandout =
                        Demographics.PhrHandoutHistory.OrderByDescending(x => x.PhrHandoutDate).FirstOrDefault();
                    if (latestPhrHandout != null)
                    {
                        PhrHandout = "YES on " + latestPhrHandout.PhrHandoutDate.ToString("MM/dd/yyyy");
                    }
                }
                else
                {
                    this.PhrHandout = null;
                }
            }
        }

        /// <summary>
        /// Each display property raises PropertyChanged on every set, even when the value is
        /// unchanged.
        /// </summary>
        public string PatientEligibilityReasons
        {
            get { return patientEligibilityReasons; }
            set
            {
                patientEligibilityReasons = value;
                RaisePropertyChanged(() => PatientEligibilityReasons);
            }
        }

        public string PatientEligibilityReasonsTooltip
        {
            get { return patientEligibilityReasonsTooltip; }
            set
            {
                patientEligibilityReasonsTooltip = value;
                RaisePropertyChanged(() => PatientEligibilityReasonsTooltip);
            }
        }

        public string InternetAccessMethods
        {
            get { return internetAccessMethods; }
            set
            {
                internetAccessMethods = value;
                RaisePropertyChanged(() => InternetAccessMethods);
            }
        }

        public string InternetAccessString
        {
            get { return internetAccessString; }
            set
            {
                internetAccessString = value;
                RaisePropertyChanged(() => InternetAccessString);
            }
        }

        public string LocationOfHome
        {
            get { return locationOfHome; }
            set
            {
                locationOfHome = value;
                RaisePropertyChanged(() => LocationOfHome);
            }
        }

        public string RxPatientResidence
        {
            get { return rxPatientResidence; }
            set
            {
                rxPatientResidence = value;
                RaisePropertyChanged(() => RxPatientResidence);
            }
        }

        public string PhrAccess
        {
            get { return phrAccess; }
            set
            {
                phrAccess = value;
                RaisePropertyChanged(() => PhrAccess);
            }
        }

        public DateTime PhrAccessDate
        {
            get { return phrAccessDate; }
            set
            {
                phrAccessDate = value;
                RaisePropertyChanged(() => PhrAccessDate);
            }
        }

        public string PhrHandout
        {
            get { return phrHandout; }
            set
            {
                phrHandout = value;
                RaisePropertyChanged(() => PhrHandout);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Command properties are assigned once in the constructor. EditPhrAccessCommand is the
        /// only one with a public setter.
        /// </summary>
        public DelegateCommand<object> EditPersonalDetailCommand { get; private set; }
        public DelegateCommand<object> EditAddressCommand { get; private set; }
        public DelegateCommand ViewCommunityHistoryCommand { get; private set; }
        public DelegateCommand<object> EditEmergencyContactCommand { get; private set; }
        public DelegateCommand<object> EditLanguageCommand { get; private set; }
        public DelegateCommand<object> EditSogiCommand { get; private set; }
        public DelegateCommand<object> EditInternetAccessCommand { get; private set; }
        public DelegateCommand ViewAddressHistoryCommand { get; private set; }
        public DelegateCommand<object> EditPhrAccessCommand { get; set; }

        /// <summary>
        /// Each handler opens the named screen for the current PatientId through
        /// PatientWorkspaceService, and does nothing while Demographics is still null.
        /// </summary>
        private void OnEditPersonalDetail(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "PersonalDetailEditView");
            }
        }

        private void OnEditAddressDetail(object obj)
        {
            // The address editor also requires the view model to be active.
            if (IsActive && (Demographics != null))
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddressEditView");
            }
        }

        private void OnViewCommunityHistory()
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "CommunityHistoryView");
            }
        }

        private void OnEditEmergencyContact(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "EmergencyContactEditView");
            }
        }

        private void OnEditLanguage(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "LanguagesEditView");
            }
        }

        private void OnEditSogi(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "SogiView");
            }
        }

        private void OnEditInternetAccess(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "InternetAccessEditView");
            }
        }

        public void OnViewAddressHistory()
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "AddressHistoryView");
            }
        }

        private bool CanEditPhrAccess(object obj)
        {
            return true;
        }

        public void OnEditPhrAccess(object obj)
        {
            if (Demographics != null)
            {
                PatientWorkspaceService.OpenPatientUseCase(PatientId, "PhrAccessView");
            }
        }
        #endregion

        public override String ToString()
        {
            return "Demographics";
        }

        /// <summary>
        /// LoadData reads loadParams only for its OnCompleted callback.
        /// </summary>
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {

            LoadData(loadParams);
        }

        private void LoadData(DataLoadParameters loadParams)
        {
            // IsBusy stays true until the subscription completes or fails. Both paths clear it and
            // then run OnCompleted if one was supplied.
            IsBusy = true;
            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId, true, 5)
                .Subscribe(xlist =>
                {
                    // Methods are joined with single spaces and trimmed below, so Home and Mobile
                    // become "YES - Home Mobile".
                    var accessMethodString = new System.Text.StringBuilder();

                    if (xlist.InternetAccessQuestion != null &&
                        xlist.InternetAccessQuestion.InternetAccessMethod != null &&
                        xlist.InternetAccessQuestion.InternetAccessMethod.ToList().Count > 0)
                    {
                        xlist.InternetAccessQuestion.InternetAccessMethod.ToList().ForEach(method =>
                        {
                            accessMethodString.Append(method).Append(" ");
                        });
                    }


                    ComputePatientActions(false);
                    Demographics = xlist;
                    // The text is NOT ENTERED when there is no question or no answer, NO when the
                    // answer is false, and YES with the methods when it is true. A YES with no
                    // methods reads "YES - " with nothing after it.
                    InternetAccessString = (xlist.InternetAccessQuestion != null)
                        ? ((xlist.InternetAccessQuestion.CanYouAccessTheInternet != null
                        ) ?
                        ((xlist.InternetAccessQuestion.CanYouAccessTheInternet == true)
                             ? "YES - " + accessMethodString.ToString().Trim()
                             : "NO") : "NOT ENTERED") : "NOT ENTERED";

                    // Publishes the record's notes flag for this patient each time a record
                    // arrives.
                    EventAggregator.Publish(new PatientHasNotesChangedEvent(PatientId, xlist.HasNotes));
                }, ex =>
                {
                    // Only the exception's message is logged. OnCompleted still runs, as it does
                    // on success.
                    logger.Error("Demographics load failed: {0}", ex.Message);
                    IsBusy = false;
                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                }, () =>
                {
                    // IsBusy is cleared here on completion and in the handler above on error.
                    IsBusy = false;
                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });
        }
    }
}
