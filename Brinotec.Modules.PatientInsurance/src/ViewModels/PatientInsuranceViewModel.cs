/*
 * Shows a patient's alternate resources, such as insurance and guarantor records, and opens the
 * matching patient use-case view to add or edit them. Initialize subscribes to
 * PatientAlternateResourcesChangedEvent, and each event asks for a reload with RefreshCache set.
 * ExecuteLoadCommand empties AlternateResources, then fills it from the PatientBenefits query. It
 * also fills DataSource and the AOB/ROI dates from the same result, and OnDataLoaded then caches
 * one resource and publishes an event. The add command waits for both demographics and profile
 * before it checks address, age and family rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using FluentDateTime;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Common;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientProfile.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;

namespace Brinotec.Modules.PatientInsurance.ViewModels {
    /// <summary>
    /// MEF exports the view model, and NonShared gives each import its own instance, so every
    /// patient workspace keeps its own lists and dates.
    /// </summary>
    [Export]
    [PartCreationPolicy ( CreationPolicy.NonShared )]
    public class PatientInsuranceViewModel : PatientScopedViewModel {
        #region Variables

        /// <summary>
        /// Shown by OnAddGaurentor when the patient is a minor and the profile lacks valid family
        /// information; confirming opens FamilyEditView.
        /// </summary>
        private const string MinorPatientMissingParentInfoConfirmationText = "If the patient is a minor, he/she must have parent information for at least one parent before a guarantor can be added." +
                                                                             " Required Information: A Name and a Phone Number. Do you want to enter this information now?";

        /// <summary>
        /// Used by both the guarantor and the insurer paths whenever demographics have no valid
        /// address; confirming opens AddressEditView.
        /// </summary>
        private const string PatientMustHaveAddressConfirmationText = "Patient must have address information (Street Line 1/City/State/Zip Code) before insurance can be added. Do you want to enter the" +
                                                                      " address now?";

        private const string PatientMustHaveDobConfirmationText = "Patient must have Date of Birth entered before insurance can be added. Do you want to enter the Date of Birth now?";

        /// <summary>
        /// Backing field for the filtered view; ExecuteLoadCommand resets its items on every load
        /// instead of replacing the instance.
        /// </summary>
        private FilteredObservableCollectionLocal<AlternateResource> dataSource;

        /// <summary>
        /// Set from PatientBenefits.CurrentAobDate, which becomes DateTime.MinValue when the loaded
        /// date is null.
        /// </summary>
        private DateTime assignmentOfBenefits;

        private DateTime releaseOfInformation;

        /// <summary>
        /// Raised to ask a yes/no question; every callback here navigates only when the user
        /// confirmed, and does nothing otherwise.
        /// </summary>
        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Commands are created here, and AlternateResources must exist before the first load,
        /// because ExecuteLoadCommand calls Clear on it. EditAobRoiCommand can run only while
        /// CanEditPatient is true.
        /// </summary>
        public PatientInsuranceViewModel() {
            EditInsuranceCommand = new DelegateCommand<object>(OnEditAlternateResource);
            AddInsuranceCommand = new DelegateCommand<string>(OnAddInsuranceCommand);

            CheckEligibilityCommand = new DelegateCommand<object>(OnCheckEligibility);

            ConfirmationRequest = new InteractionRequest<Confirmation>();

            EditAobRoiCommand = new DelegateCommand<object>(OnEditAobRoi,
                                    canExecute => CanEditPatient);

            DataSource = new FilteredObservableCollectionLocal<AlternateResource>();
            AlternateResources = new List<AlternateResource>();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The event carries nothing that is used; any change for this patient leads to a full
        /// reload.
        /// </summary>
        public void OnPatientAlternateResourcesChangedEvent ( PatientAlternateResourcesChangedEvent obj ) {
            DataLoadCommand.Execute(new DataLoadParameters {
                RefreshCache = true
            });
        }

        #endregion

        #region Public Properties

        public FilteredObservableCollectionLocal<AlternateResource> DataSource {
            get {
                return dataSource;
            }
            set {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public DateTime AssignmentOfBenefits {
            get {
                return assignmentOfBenefits;
            }
            set {
                assignmentOfBenefits = value;
                RaisePropertyChanged(() => AssignmentOfBenefits);
            }
        }

        public DateTime ReleaseOfInformation {
            get {
                return releaseOfInformation;
            }
            set {
                releaseOfInformation = value;
                RaisePropertyChanged(() => ReleaseOfInformation);
            }
        }

        /// <summary>
        /// Each read builds a new collection with new expression objects, because the iterator
        /// below runs again on every read.
        /// </summary>
        public ObservableCollection<IGroupExpression> GroupExpressions {
            get {
                return new ObservableCollection<IGroupExpression> ( groupExpressions );
            }
        }

        public ObservableCollection<FilterExpression<AlternateResource>> FilterExpressions {
            get {
                return new ObservableCollection<FilterExpression<AlternateResource>> ( filterExpressions );
            }
        }

        /// <summary>
        /// One "Status" parent filter with three children: "Active" keeps active resources,
        /// "Inactive" keeps those whose Active is not true, and both the parent and "All" pass a
        /// null predicate.
        /// </summary>
        private static IEnumerable<FilterExpression<AlternateResource>> filterExpressions {
            get {
                yield return new FilterExpression<AlternateResource> ( "Status", null, FilterMode.Include )
                    .Add ( new FilterExpression<AlternateResource> ( "Active", x => x.Active, FilterMode.Include ) )
                    .Add ( new FilterExpression<AlternateResource> ( "Inactive", x => x.Active != true, FilterMode.Include ) )
                    .Add ( new FilterExpression<AlternateResource> ( "All", null, FilterMode.Include ) );
            }
        }

        /// <summary>
        /// The order sets DefaultGroupExpression: "Type" comes first, "Status" second.
        /// </summary>
        private static IEnumerable<IGroupExpression> groupExpressions {
            get {
                yield return new GroupExpression<AlternateResource, string> ( "Type", x => x.Type );
                yield return new GroupExpression<AlternateResource, string> ( "Status", x => x.Status);
            }
        }

        /// <summary>
        /// Returns a fresh "Type" grouping on each read, so two reads never give the same object.
        /// </summary>
        public IGroupExpression DefaultGroupExpression {
            get {
                return GroupExpressions.First ( );
            }
        }

        public DelegateCommand<object> EditInsuranceCommand { get; set; }

        public DelegateCommand<string> AddInsuranceCommand { get; set; }

        public DelegateCommand<object> CheckEligibilityCommand { get; set; }

        public DelegateCommand<object> EditAobRoiCommand { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// IsBusy is set before the two queries and cleared inside the callback once both have
        /// produced a value.
        /// </summary>
        public void OnAddInsuranceCommand ( string usecase ) {
            IsBusy = true;
            
            var pdemo = DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId);
            var pprofile = DataQueryService.GetDataItem<PatientsProfile> ( "PatientProfile", PatientId );

            // CombineLatest emits only after both sources have emitted, and the list keeps the
            // order the sources were passed in: index 0 is the demographics, index 1 is the
            // profile.
            Observable.CombineLatest<object> ( pdemo, pprofile )
                      .Subscribe ( xlist => {
                                      IsBusy = false;

                                      var demographics = xlist[0] as PatientDemographics;
                                      var patientProfile = xlist[1] as PatientsProfile;

                                      if ( demographics != null && patientProfile != null ) {
                                          // The match is exact and case-sensitive: "Guarantor"
                                          // takes the guarantor path, and any other value,
                                          // including null or empty, adds an insurer.
                                          if ( !string.IsNullOrEmpty ( usecase ) && usecase.Equals ( "Guarantor" ) ) {
                                              OnAddGaurentor ( demographics, patientProfile );
                                          }
                                          else {
                                              OnAddInsurer ( demographics );
                                          }
                                      }
                                  } );
        }

        /// <summary>
        /// Address comes first: without a valid address the user is offered AddressEditView, and
        /// the family check is never reached. A minor without valid family information is offered
        /// FamilyEditView. Otherwise the guarantor editor opens in add mode.
        /// </summary>
        private void OnAddGaurentor ( PatientDemographics demographics, PatientsProfile patientProfile ) {
            if ( demographics.HasValidAddress ( ) ) {
                if ( demographics.IsMinor ( ) && patientProfile != null && !patientProfile.HasValidFamilyInformation ( ) ) {
                    var confirmation = new Confirmation
                    {
                        Title = "Patient Guarantor",
                        Content = MinorPatientMissingParentInfoConfirmationText
                    };

                    ConfirmationRequest.Raise ( confirmation,
                                                c => {
                                                          if ( c.Confirmed ) {
                                                              PatientWorkspaceService.OpenPatientUseCase ( PatientId, "FamilyEditView" );
                                                          }
                                                } );
                }
                else {
                    // true.ToString with the invariant culture gives "True", so the editor
                    // receives IsAddGurantor=True in its query.
                    var uriQuery = new UriQuery {
                        { "IsAddGurantor", true.ToString ( CultureInfo.InvariantCulture ) }
                    };

                    PatientWorkspaceService.OpenPatientUseCase ( PatientId, "GuarantorEditView", uriQuery );
                }
            }
            else {
                var confirmation = new Confirmation
                {
                    Title = "Patient Guarantor",
                    Content = PatientMustHaveAddressConfirmationText,
                };

                ConfirmationRequest.Raise ( confirmation,
                                            c => {
                                                      if ( c.Confirmed ) {
                                                          PatientWorkspaceService.OpenPatientUseCase ( PatientId, "AddressEditView" );
                                                      }
                                            } );
            }
        }

        /// <summary>
        /// An insurer needs only a valid address; date of birth and family data are not checked on
        /// this path.
        /// </summary>
        private void OnAddInsurer ( PatientDemographics demographics ) {
            if ( demographics.HasValidAddress ( ) ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "InsuranceSearchSelectorView" );
            }
            else {
                var confirmation = new Confirmation
                {
                    Title = "Patient Insurance",
                    Content = PatientMustHaveAddressConfirmationText
                };

                ConfirmationRequest.Raise ( confirmation,
                                            c => {
                                                      if ( c.Confirmed ) {
                                                          PatientWorkspaceService.OpenPatientUseCase ( PatientId, "AddressEditView" );
                                                      }
                                            } );
            }
        }

        /// <summary>
        /// Opens the editor that matches the resource type and passes the text before the first ':'
        /// of ID as InsuranceId. For example, an ID of "42:7" sends "42". ID must contain a ':',
        /// since IndexOf returns -1 otherwise and Remove(-1) throws ArgumentOutOfRangeException.
        /// Any argument that is not an AlternateResource is ignored.
        /// </summary>
        public void OnEditAlternateResource ( object insurance ) {
            if ( insurance == null || !( insurance is AlternateResource ) ) {
                return;
            }

            var selectedIns = ( AlternateResource ) insurance;
            var uriQuery = new UriQuery {
                { "InsuranceId", selectedIns.ID.Remove ( selectedIns.ID.IndexOf ( ':' ) )}
            };

            // The type checks are exact, case-sensitive string matches. Since a resource has one
            // Type, at most one of them opens a view, and an unlisted type opens nothing.
            if ( selectedIns.Type == "MEDICARE" ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "MedicareEditView", uriQuery );
            }

            if ( selectedIns.Type == "MEDICAID" ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "MedicaidEditView", uriQuery );
            }

            if ( selectedIns.Type == "RAIL ROAD" ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "RailRoadEditView", uriQuery );
            }

            if ( selectedIns.Type == "WORKMANS COMPENSATION" ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "WorkmansCompEditView", uriQuery );
            }

            if ( selectedIns.Type == "THIRD PARTY LIABILITY" ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "ThirdPartyLiabilityEditView", uriQuery );
            }

            if ( selectedIns.Type == "GUARANTOR" ) {
                PatientWorkspaceService.OpenPatientUseCase ( PatientId, "GuarantorEditView", uriQuery );
            }

            // Every type except PRIVATE stops here; a private policy also needs the insurer's ID
            // in the query.
            if ( selectedIns.Type != "PRIVATE" ) {
                return;
            }

            // The insurer's numeric ID is formatted with the invariant culture so the query value
            // does not depend on the user's locale.
            uriQuery.Add ( "InsurerId", selectedIns.Insurer.ID.ToString ( CultureInfo.InvariantCulture ) );

            PatientWorkspaceService.OpenPatientUseCase ( PatientId, "PrivateInsuranceEditView", uriQuery );
        }

        public void OnCheckEligibility ( object obj ) { }

        private void OnEditAobRoi ( object obj ) {
            PatientWorkspaceService.OpenPatientUseCase ( PatientId, "AobRoiEditView" );
        }

        public override string ToString ( ) {
            return "Alternate Resources";
        }

        /// <summary>
        /// Caches the first active resource, or the first resource if none is active, as the
        /// patient's active insurance. It is held through a WeakReference, so the cache does not
        /// keep the object alive. With an empty list the patient's existing cache entry is left as
        /// it was, but the event is still published.
        /// </summary>
        private void OnDataLoaded ( ) {
            if ( AlternateResources != null && AlternateResources.Count > 0 ) {
                PatientWorkspaceService.PatientActiveInsuranceCache[PatientId] =
                    new WeakReference ( AlternateResources.Any ( x => x.Active )
                                            ? AlternateResources.FirstOrDefault ( x => x.Active )
                                            : AlternateResources.FirstOrDefault ( ) );
            }

            EventAggregator.Publish(new PatientAlternateResourcesActiveChangedEvent
            {
                PatientId = PatientId
            });
        }

        #endregion

        #region WorkspaceViewModel Implementation

        /// <summary>
        /// The handler runs on the UI thread and only for events that pass PatientEventPredicate,
        /// so each instance reloads for its own patient.
        /// </summary>
        public override void Initialize ( NavigationContext navigationContext ) {
            base.Initialize ( navigationContext );
            EventAggregator.Subscribe<PatientAlternateResourcesChangedEvent> ( OnPatientAlternateResourcesChangedEvent,
                                        ThreadOption.UIThread, false,
                                        PatientEventPredicate );
        }

        /// <summary>
        /// Clearing first stops repeated loads from stacking duplicates in AlternateResources. The
        /// callback fills both lists from one result, and the completion callback applies filtering
        /// and ends the busy state.
        /// </summary>
        protected override void ExecuteLoadCommand ( DataLoadParameters loadParams ) {
            AlternateResources.Clear ( );

            DataQueryService.GetDataItem<PatientBenefits> ( "PatientBenefits", PatientId, true )
                .Subscribe ( pat => {
                    if ( pat.AlternateResources != null && pat.AlternateResources.Count > 0 ) {
                        // The open patient tile, if any, supplies the MBI number; without a tile
                        // or with an empty MbiNumber the loaded policy numbers stay unchanged.
                        var pat1 = PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId) ? PatientWorkspaceService.OpenPatientTiles[PatientId] : null;

                        if ( pat1 != null && !string.IsNullOrEmpty ( pat1.MbiNumber ) ) {
                            // Only the first MEDICARE resource and the first RAIL ROAD resource
                            // get their PolicyNumber replaced by the tile's MbiNumber.
                            var isMedicare = pat.AlternateResources.FirstOrDefault ( x => ( x.Type == "MEDICARE" ) );

                            if ( isMedicare != null ) {
                                isMedicare.PolicyNumber = pat1.MbiNumber;
                            }

                            var isRailroad = pat.AlternateResources.FirstOrDefault ( x => x.Type == "RAIL ROAD" );

                            if ( isRailroad != null ) {
                                isRailroad.PolicyNumber = pat1.MbiNumber;
                            }
                        }
                    }

                    // This runs even when the incoming list is empty. A null list is treated as
                    // empty, since AddRange and Reset both take it directly.
                    var resources = pat.AlternateResources ?? new List<AlternateResource> ( );

                    // AlternateResources and DataSource receive the same items; the plain list
                    // feeds the active-insurance cache in OnDataLoaded.
                    AlternateResources.AddRange ( resources );

                    DataSource.Reset ( resources );

                    // GetValueOrDefault turns a missing date into DateTime.MinValue, so the bound
                    // dates are never null.
                    AssignmentOfBenefits = pat.CurrentAobDate.GetValueOrDefault();
                    ReleaseOfInformation = pat.CurrentRoiDate.GetValueOrDefault();

                    OnDataLoaded ( );
                },
                    ( ) => {
                        // Filtering runs once the query sequence completes, after DataSource.Reset
                        // has loaded the items, and only then is IsBusy cleared.
                        DataSource.DoFilterData ( );

                        IsBusy = false;
                    } );
        }

        /// <summary>
        /// Holds the unfiltered resources from the last load; it is cleared and refilled on each
        /// ExecuteLoadCommand.
        /// </summary>
        protected List<AlternateResource> AlternateResources { get; set; }

        #endregion
    }
}
