using System;
using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A period a guarantor guarantees (EFFECTIVE_DATE_9000043_0101C9000043_0111).
    /// </summary>
    public class GuarantorEligibility : Model<string>
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
