using Brinotec.Common;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// The group number of an employer group insurance for one visit type
    /// (VISIT_TYPE_9999999_77c9999999_7711). ID reads "group||visit type".
    /// </summary>
    public class EmployerGroupInsuranceVisitType : Model<string>
    {
        public string GroupNumberVisitSpecific { get; set; }

        public VisitType VisitType { get; set; }
    }
}
