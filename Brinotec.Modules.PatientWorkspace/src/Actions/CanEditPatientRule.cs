using System.ComponentModel.Composition;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    /// <summary>
    /// Combines the imported rules, so their own role and division checks apply here too.
    /// </summary>
    public class CanEditPatientRule : IActionRule
    {
        /// <summary>
        /// Gets or sets the patient filter.
        /// </summary>
        /// <value>
        /// The patient filter.
        /// </value>
        [Import]
        public PatientRegisteredOnFacilityRule PatientRegisteredOnFacilityRule { get; set; }

        /// <summary>
        /// Gets or sets the dead patient rule.
        /// </summary>
        /// <value>
        /// The dead patient rule.
        /// </value>
        [Import]
        public DeadPatientRule DeadPatientRule { get; set; }

        /// <summary>
        /// Gets or sets the registration view only rule.
        /// </summary>
        /// <value>
        /// The registration view only rule.
        /// </value>
        [Import]
        public RegistrationViewOnlyRule RegistrationViewOnlyRule { get; set; }

        public string ActionName
        {
            get { return "CanEditPatientAction"; }
        }

        /// <summary>
        /// All three must pass: registered and not inactive in the current division, no date of
        /// death, and not view-only. The first two throw on empty flags, so callers must pass the
        /// PatientBanner first.
        /// </summary>
        public bool CanExecute(params object[] flags)
        {
            return this.PatientRegisteredOnFacilityRule.CanExecute(flags)
                && this.DeadPatientRule.CanExecute(flags)
                && !this.RegistrationViewOnlyRule.CanExecute(flags);
        }
    }
}
