/*
 * Edit screen tied to one patient. The first navigation takes PatientId and the region manager
 * from the navigation context. An existing instance is reused only for the same patient, and only
 * while it is kept alive.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public abstract class PatientScopedEditViewModel : EditViewModel
    {
        #region Properties

        private string patientId;

        #endregion

        #region Ctor Dtor

        protected PatientScopedEditViewModel()
        {
        }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        public IRegionManager PatientRegionManager { get; set; }

        public string PatientId
        {
            get { return this.patientId; }

            set
            {
                this.patientId = value;
                this.RaisePropertyChanged(() => this.PatientId);
            }
        }

        /// <summary>
        /// Once KeepAlive is cleared the instance is never matched, so navigating to the same
        /// patient after a discard creates a new view.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // dispatch to keep alive behavior
            if (!this.KeepAlive)
            {
                return false;
            }

            return navigationContext.Parameters["PatientId"] == this.PatientId;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only an empty PatientId is filled, so later navigations never switch patients. It is
            // set before the base call so that Initialize can already read it.
            if (string.IsNullOrEmpty(this.PatientId))
            {
                this.PatientId = navigationContext.Parameters["PatientId"];
                this.PatientRegionManager = navigationContext.RegionManager;
            }

            base.OnNavigatedTo(navigationContext);
        }

        #endregion
    }
}
