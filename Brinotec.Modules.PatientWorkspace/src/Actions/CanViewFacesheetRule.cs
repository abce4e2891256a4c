/*
 * Decides whether the current user may open a patient's facesheet. The user must hold at least one
 * registration role, and the patient passed first in the flags must have a health record number at
 * the current division. The user and division are read from the imported ApplicationContext.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    [Export]
    public class CanViewFacesheetRule : IActionRule
    {
        /// <summary>
        /// Gets or sets the application context service.
        /// </summary>
        /// <value>
		/// The application context service.
		/// </value>
		[Import]
        public ApplicationContext AppContext { get; set; }

        public string ActionName
        {
            get { return "CanViewFacesheetRule"; }
        }

        public bool CanExecute(params object[] flags)
        {
            // The patient must be passed as flags[0]; a null or empty array throws before any role
            // is checked.
            if (flags == null || flags.Length == 0)
            {
                throw new ArgumentNullException();
            }

            User currentUser = AppContext.CurrentUser;

            if (!currentUser.Roles.Contains("RegistrationViewOnly")
                && !currentUser.Roles.Contains("RegistrationClerk")
                && !currentUser.Roles.Contains("RegistrationSupervisor"))
            {
                return false;
            }
            
            // A first flag of any other type falls through to false.
            PatientBanner flag = flags[0] as PatientBanner;
            
            if (flag != null)
            {
                var healthRecordNumbers = flag.HealthRecordNumbers;
                if (healthRecordNumbers != null && healthRecordNumbers.Count > 0 && AppContext.CurrentDivision != null)
                {
                    // Facility ids are strings, so the division ID is compared through ToString:
                    // division 12 matches only Facility.Id "12". Unlike
                    // PatientRegisteredOnFacilityRule, the record's status is not checked.
                    int countFacilityId = healthRecordNumbers.Where(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString()).Count();

                    if (countFacilityId > 0)
                    {
                        HealthRecordNumber hrn = healthRecordNumbers.Where(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString()).FirstOrDefault();
                        if (hrn != null)
                        {
                            return true;
                        }
                        
                    }
                }
            }
            
            return false;
        }
    }
}
