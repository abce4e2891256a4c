/*
 * Fills the patient profile region with its sub-views when the profile is initialised. It queries
 * the registration parameters for the current division. For a non-null result with the homeless or
 * migrant worker display enabled, it requests OtherPatientDataView. When the query sequence
 * completes, it requests a fixed list of views, each carrying the patient ID in its query string.
 * Page view tracking is switched off for this view model.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Views;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PatientProfileViewModel : PatientScopedViewModel
    {
        #region Navigation

        public override void Initialize(NavigationContext navigationContext)
        {
            // The division ID is formatted with the invariant culture so the lookup key does not
            // vary with the user's locale.
            DataQueryService.GetDataItem<RegistrationParameters>("RegistrationParameters", AppContext.CurrentDivision.ID.ToString(System.Globalization.CultureInfo.InvariantCulture), false, 480).Subscribe(
                regparams =>
                    {
                        // A null result skips the optional view, but the views in the completion
                        // handler are still requested.
                        if (regparams != null)
                        {
                            // Either flag alone is enough to add the view, and it is requested
                            // from the item callback, so it comes before the completion-handler
                            // views.
                            if (regparams.DisplayHomless || regparams.DisplayMigrantWorker)
                                PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("OtherPatientDataView?PatientId={0}",this.PatientId));
                        }
                    },
                    () => {
                              // These run in the completion callback, so they depend on the query
                              // finishing and not on what it returned, and they are requested in
                              // this order into the same region.
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("PatientRecordNotificationView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("FamilyView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("TribalView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("VeteranView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("AliasLegalNamesView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("DocumentSummaryView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("LegalDocumentsView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("NotesView?PatientId={0}", this.PatientId));
                              PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("SogiView?PatientId={0}", this.PatientId));
						PatientRegionManager.RequestNavigate("PatientProfileRegion", string.Format("DemographicsView?PatientId={0}", this.PatientId));
								
                    }
                );
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return "Profile";
        }

        /// <summary>
        /// Returning false keeps this container view out of page view tracking.
        /// </summary>
        public override bool TrackPageView()
        {
            return false;
        }

        #endregion
    }
}
