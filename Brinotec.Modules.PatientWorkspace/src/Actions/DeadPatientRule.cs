/*
 * Passes only for a patient with no recorded date of death, so CanEditPatientRule, which requires
 * this rule, blocks edits for deceased patients.
 */
using System;
using System.ComponentModel.Composition;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    [Export]
    public class DeadPatientRule : IActionRule
    {
        [Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "DeadPatientAction"; }
        }

        public bool CanExecute(params object[] flags)
        {
            // The patient is expected in flags[0]; null or empty flags throw, and a first flag
            // that is not a PatientBanner yields false.
            if (flags == null || flags.Length == 0)
            {
                throw new ArgumentNullException();
            }

            PatientBanner flag = flags[0] as PatientBanner;
            if (flag != null)
            {
                return !flag.DateOfDeath.HasValue;
            }

            return false;
        }
    }
}
