/*
 * Passes when the patient in flags[0] has a health record number at the current division whose
 * status is not "I". CanEditPatientRule requires it together with DeadPatientRule, which is why it
 * is exported for import.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Modules.PatientWorkspace.Actions
{
    [Export]
    public class PatientRegisteredOnFacilityRule : IActionRule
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
            get { return "PatientRegisteredOnFacilityAction"; }
        }

        public bool CanExecute(params object[] flags)
        {
            // Null or empty flags throw; a missing banner, an empty record list or no current
            // division all yield false.
            if (flags == null || flags.Length == 0)
            {
                throw new ArgumentNullException();
            }

            PatientBanner flag = flags[0] as PatientBanner;

            if (flag != null)
            {
                var healthRecordNumbers = flag.HealthRecordNumbers;
                if (healthRecordNumbers != null && healthRecordNumbers.Count > 0 && AppContext.CurrentDivision != null)
                {
                    // The division ID is turned into a string to match Facility.Id: for division
                    // 7, a record with Facility.Id "7" counts.
                    int countFacilityId = healthRecordNumbers.Where(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString()).Count();

                    if (countFacilityId > 0)
                    {
                        HealthRecordNumber hrn = healthRecordNumbers.Where(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString()).FirstOrDefault();
                        if (hrn != null)
                        {
                            // Only the first matching record is checked. A null status passes, and
                            // status "I" blocks even if a later record at the same facility has
                            // another status.
                            if (hrn.Status == null || hrn.Status.Id != "I")
                            {
                                return true;
                            }
                        }
                        
                    }
                }
            }
            
            return false;
        }
    }
}
