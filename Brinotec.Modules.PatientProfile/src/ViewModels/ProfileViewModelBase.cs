/*
 * A base view model for patient profile screens: it loads a patient's profile through the imported
 * service and turns the profile's raw lists into display strings. Initialize fetches cached
 * registration parameters, and the load command calls LoadData. LoadData asks the service for the
 * profile, passing SetUpProfile as the callback, and also dispatches SetUpProfile itself when a
 * profile is returned directly. Assigning Demographics builds the RHI status text and rewrites the
 * legal sex, gender identity and sexual orientation summaries on the profile object before raising
 * change notification. Profile-change events for the listed data kinds re-run the load with the
 * cache refreshed.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;
using System;
using Brinotec.Common.Models;
using System.Windows;
using FluentDateTime;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    public class ProfileViewModelBase : PatientScopedViewModel
    {
        #region Imports
        [Import]
        public IPatientProfileService PatientProfileService { get; set; }
        #endregion Imports

        #region Public Properties

        /// <summary>
        /// Set from the subscription in LoadRegistrationParameters, so it stays null until that
        /// query delivers a value.
        /// </summary>
        public RegistrationParameters RegistrationParameters { get; set; }

        private PatientsProfile demographics;
        public PatientsProfile Demographics
        {
            get
            {
                return demographics;
            }
            set
            {
                demographics = value;

                // Each of the five status codes starts from the status name and appends " on "
                // plus the short date, then " by " plus the official when present. For example,
                // code "A" with an approval date and an approving official gives "Name on date by
                // official". "P" appends only a date. Any other code leaves RhiStatus holding
                // whatever the previous profile set.
                if (demographics != null && demographics.RHI != null && demographics.RHI.Status != null)
                {
                    string rhi = string.Empty;

                    switch (demographics.RHI.Status.Code)
                    {
                        case "A":
                            rhi = demographics.RHI.Status.Name;
                            if (demographics.RHI.ApprovedDate.HasValue)
                                rhi += " on " + demographics.RHI.ApprovedDate.Value.ToShortDateString();

                            if (!string.IsNullOrEmpty(demographics.RHI.ApprovingOfficial))
                                rhi += " by " + demographics.RHI.ApprovingOfficial;

                            RhiStatus = rhi;
                            break;

                        case "N":
                            rhi = demographics.RHI.Status.Name;
                            if (demographics.RHI.NotApprovedDate.HasValue)
                                rhi += " on " + demographics.RHI.NotApprovedDate.Value.ToShortDateString();

                            if (!string.IsNullOrEmpty(demographics.RHI.NotApprovedOfficial))
                                rhi += " by " + demographics.RHI.NotApprovedOfficial;

                            RhiStatus = rhi;
                            break;

                        case "P":
                            rhi = demographics.RHI.Status.Name;
                            if (demographics.RHI.PendingDate.HasValue)
                                rhi += " on " + demographics.RHI.PendingDate.Value.ToShortDateString();

                            RhiStatus = rhi;
                            break;

                        case "R":
                            rhi = demographics.RHI.Status.Name;
                            if (demographics.RHI.RevokedDate.HasValue)
                                rhi += " on " + demographics.RHI.RevokedDate.Value.ToShortDateString();
                            if (!string.IsNullOrEmpty(demographics.RHI.RevokedOfficial))
                                rhi += " by " + demographics.RHI.RevokedOfficial;

                            RhiStatus = rhi;
                            break;

                        case "E":
                            rhi = demographics.RHI.Status.Name;
                            if (demographics.RHI.EieEnteredupdatedDate.HasValue)
                                rhi += " on " + demographics.RHI.EieEnteredupdatedDate.Value.ToShortDateString();
                            if (demographics.RHI.EieEnteredupdatedBy != null)
                                rhi += " by " + demographics.RHI.EieEnteredupdatedBy.Name;

                            RhiStatus = rhi;
                            break;

                        default:
                            break;
                        
                    }
                }


                // The detail with the latest EffectiveDate supplies the name, and its source name
                // is appended in parentheses when a source is set, giving "Name (Source)".
                // LegalSex is rebuilt from the details each time, so the suffix is not added
                // twice.
                if (Demographics.LegalSexDetails != null && Demographics.LegalSexDetails.Count > 0)
                {
                    // Using the date within the LegalSexDetails entity
                    Demographics.LegalSex = Demographics.LegalSexDetails.OrderByDescending(x => x.EffectiveDate).First()?.Name?.Name;

                    Demographics.LegalSex = Demographics.LegalSexDetails.OrderByDescending(x => x.EffectiveDate).First()?.Source != null ?
                        Demographics.LegalSex + " (" + Demographics.LegalSexDetails.OrderByDescending(x => x.EffectiveDate).First().Source.Name + ")" : Demographics.LegalSex;
                }

                // After clearing Other on non-OTH entries, only entries that share the latest
                // DateEntered are kept, and all ties are shown, one per line. OTH entries show
                // their Other text followed by " (OTH)". For example, two entries on the latest
                // date plus one older entry give two lines.
                if (Demographics.GenderIdentities != null && Demographics.GenderIdentities.Count > 0)
                {
                    // If code is not OTH, make OTHER item empty
                    foreach (var item in Demographics.GenderIdentities.Where(w => w.Name.Code != "OTH"))
                    {
                        item.Other = string.Empty;
                    }

                    // Selects latest entry date
                    var ldateGI = Demographics.GenderIdentities.OrderByDescending(x => x.DateEntered).First().DateEntered;

                    // Only entries with the latest entry date
                    var values = from x in Demographics.GenderIdentities
                                 where x.DateEntered == ldateGI
                                 select x.Name.Code != "OTH" ? x.Name.Name.ToString() : x.Other + " (OTH)";

                    Demographics.GenderIdentity = string.Join("\n", values.ToArray());

                }

                // Same rules as gender identity: Other text is cleared on non-OTH entries, and
                // every entry with the latest DateEntered is joined with newlines.
                if (Demographics.SexualOrientations != null && Demographics.SexualOrientations.Count > 0)
                {
                    // If code is not OTH, make OTHER item empty
                    foreach (var item in Demographics.SexualOrientations.Where(w => w.Name.Code != "OTH"))
                    {
                        item.Other = string.Empty;
                    }

                    // Selects latest entry date
                    var ldate = Demographics.SexualOrientations.OrderByDescending(x => x.DateEntered).First().DateEntered;

                    // Only entries with the latest entry date
                    var values = from x in Demographics.SexualOrientations
                                 where x.DateEntered == ldate
                                 select x.Name.Code != "OTH" ? x.Name.Name.ToString() : x.Other + " (OTH)";

                    Demographics.SexualOrientation = string.Join("\n", values.ToArray());
                }


                // Raised only after the derived strings are written onto the profile, so bound
                // views read the finished values.
                RaisePropertyChanged(() => Demographics);
            }
        }

        /// <summary>
        /// Backing field for the RHI text, which is assigned only by the Demographics setter.
        /// </summary>
        private string rhiStatus;
        public string RhiStatus
        {
            get { return rhiStatus; }
            set
            {
                rhiStatus = value;
                RaisePropertyChanged(() => RhiStatus);
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The query is keyed by the "RegistrationParameters" name and the current division ID.
        /// RegistrationParametersLoaded is passed as the completion handler, so derived classes can
        /// act once the parameters have been set.
        /// </summary>
        protected virtual void LoadRegistrationParameters()
        {
            //Maximize cacheTimeout: #min*sec
            this.DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", AppContext.CurrentDivision.ID.ToString(), false, 480)
                .Subscribe(regparams =>
                {
                    RegistrationParameters = regparams;
                }, RegistrationParametersLoaded);
        }

        /// <summary>
        /// Empty hook that subclasses override to react after registration parameters arrive.
        /// </summary>
        public virtual void RegistrationParametersLoaded()
        {
        }

        /// <summary>
        /// Runs the base initialization first, then starts the parameters query; the profile itself
        /// is loaded through the load command.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            LoadRegistrationParameters();
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            LoadData(loadParams);
        }

        /// <summary>
        /// Every listed data kind triggers a reload with RefreshCache set to true. Any other value
        /// matches no case and is ignored.
        /// </summary>
        public override void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {
            base.OnPatientProfileChanged(args);
            switch (args.DataChanged)
            {
                case ProfileData.All:
                case ProfileData.LookupData:
                case ProfileData.PatientFlag:
                case ProfileData.AdvDir:
                case ProfileData.HealthCoverages:
                case ProfileData.ProviderCoverages:
                case ProfileData.Visits:
                case ProfileData.Demographics:
                case ProfileData.Addresses:
                case ProfileData.Contacts:
                case ProfileData.LegalNames:
                case ProfileData.LegalDocuments:
                case ProfileData.HealthRecordNumbers:
                case ProfileData.OtherTribes:
                case ProfileData.RHI:
                case ProfileData.GenderIdentity:
                case ProfileData.SexualOrientation:
                    DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
                    break;

            }
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// IsBusy is set true here and is cleared only at the end of SetUpProfile.
        /// </summary>
        private void LoadData(DataLoadParameters loadParams)
        {
            IsBusy = true;
            var profile = PatientProfileService.GetPatientsProfile(PatientId, loadParams.RefreshCache, SetUpProfile);
            if (profile != null)
            {
                // BeginInvoke queues SetUpProfile on the UI dispatcher, because it changes
                // properties that views bind to.
                Deployment.Current.Dispatcher.BeginInvoke(() => SetUpProfile(profile));
            }
        }

        private void SetUpProfile(PatientsProfile p)
        {
            // Assigning Demographics first runs the setter's summary logic; the list reordering
            // below then works on the same object.
            Demographics = p;

            // Other tribes with no tribe set are dropped and the rest are sorted by name. Health
            // record numbers are sorted by facility name. Legal names, legal documents and advance
            // directives are sorted ascending by date and then reversed, so the newest come first.
            Demographics.OtherTribes = Demographics.OtherTribes.Where(x => x.OtherTribe != null).OrderBy(x => x.OtherTribe.Name).ToList();
            Demographics.LegalNames = Demographics.LegalNames.OrderBy(x => x.DateChanged).Reverse().ToList();
            Demographics.HealthRecordNumbers = Demographics.HealthRecordNumbers.OrderBy(x => x.Facility.Name).ToList();
            Demographics.LegalDocuments = Demographics.LegalDocuments.OrderBy(x => x.DateAddedToFile).Reverse().ToList();
            Demographics.AdvanceDirectives = Demographics.AdvanceDirectives.OrderBy(x => x.DateOfEntry).Reverse().ToList();

            // Ends the busy state that LoadData started.
            IsBusy = false;
        }
        #endregion Private Methods
    }
}
