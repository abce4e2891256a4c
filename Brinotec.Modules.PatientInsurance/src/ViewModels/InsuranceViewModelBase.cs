/*
 * Loads the current division's mandatory-field list when an insurance workspace is navigated to,
 * and hands it to derived view models so they can build their validation rules. Initialize reads
 * InsuranceId and InsurerId from the navigation parameters and then subscribes to a cached query.
 * MandatoryFields is replaced, and AddSiteValidationRules runs, only when that query completes.
 * IsNavigationTarget decides whether an instance is reused by comparing insurance ids.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Models;
    using Microsoft.Practices.Prism.Regions;
    using NLog;

    public abstract class InsuranceViewModelBase : PatientWorkspaceEditViewModel
    {
        #region fields

        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private string insuranceId;
        private string insurerId;
        private PatientBanner patientInformation;
        #endregion fields

        protected InsuranceViewModelBase()
        {
            // Starts as an empty list so MandatoryFields is non-null before the asynchronous query
            // completes.
            this.MandatoryFields = new List<MandatoryFieldsSite>();
        }

        /// <summary>
        /// Called from the completion callback in Initialize, after MandatoryFields holds the
        /// loaded list, so implementations can read it.
        /// </summary>
        protected abstract void AddSiteValidationRules();

        #region Properties

        public string InsuranceId
        {
            get
            {
                return this.insuranceId;
            }
            set
            {
                this.insuranceId = value;
                this.RaisePropertyChanged(() => this.InsuranceId);
            }
        }

        public string AddInsurerId
        {
            get
            {
                return this.insurerId;
            }
            set
            {
                this.insurerId = value;
                this.RaisePropertyChanged(() => this.AddInsurerId);
            }
        }

        public PatientBanner PatientInformation
        {
            get
            {
                return this.patientInformation;
            }
            set
            {
                this.patientInformation = value;
                this.RaisePropertyChanged(() => PatientInformation);
            }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            this.InsuranceId = navigationContext.Parameters["InsuranceId"];
            this.AddInsurerId = navigationContext.Parameters["InsurerId"];

            // Each value the query emits replaces temp, so if several arrive only the last one is
            // kept at completion.
            var temp = new List<MandatoryFieldsSite>();
            // The cache lookup is keyed by the current division's ID, so each division gets its
            // own mandatory-field list.
            this.DataQueryService.GetCachedDataItems<MandatoryFieldsSite>(
                "MandatoryFieldSite",
                this.AppContext.CurrentDivision.ID.ToString(),
                false,
                480)
            .Subscribe(
                fields => temp = (List<MandatoryFieldsSite>)fields,
                ex => this.logger.Error(ex),
                () =>
                {
                    // Rules are added only on completion; if the query errors instead, the error is
                    // logged and the site rules are not added.
                    this.MandatoryFields = temp;
                    this.AddSiteValidationRules();
                });
        }

        public IList<MandatoryFieldsSite> MandatoryFields { get; set; }

        #endregion

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // An existing instance is reused only when the base check passes and the incoming
            // InsuranceId string equals the stored one. For example, a view opened with "42" is
            // not reused for "43".
            return base.IsNavigationTarget(navigationContext)
                && navigationContext.Parameters["InsuranceId"] == this.InsuranceId;
        }
    }
}
