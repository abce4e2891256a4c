/*
 * Groups movement records into four lists: remaining, admitted, transferred and discharged
 * patients. Nothing initialises the lists, so each starts null until assigned.
 */
namespace Brinotec.Modules.Adt.Shared.Models
{
    using System.Collections.Generic;

    public class AdmissionDischargeDashboard
    {
        #region Properties

        public List<AdsMovement> RemainingPatients { get; set; }
        public List<AdsMovement> AdmittedPatients { get; set; }
        public List<AdsMovement> TransferredPatients { get; set; }
        public List<AdsMovement> DischargedPatients { get; set; }

        #endregion Properties
    }
}
