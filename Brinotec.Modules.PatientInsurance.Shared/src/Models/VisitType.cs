using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A type of visit (f3p_VISIT_TYPE).
    /// </summary>
    public class VisitType : Model<long>
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public Ub92BillType Ub92BillType { get; set; }
    }
}
