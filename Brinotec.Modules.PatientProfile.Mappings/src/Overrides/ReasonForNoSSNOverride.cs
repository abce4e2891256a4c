/*
 * Maps ReasonForNoSSN onto a code table, with CODE as the identifier and MEANING as the name.
 * PatientEligibilityOverride uses the same layout.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class ReasonForNoSSNOverride : IAutoMappingOverride<ReasonForNoSSN>
    {
        public void Override(AutoMapping<ReasonForNoSSN> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // This explicit table name replaces the one automapping would derive from the class
            // name.
            mapping.Table("PATIENT_SOC_REASON_FOR_NO_SSN");
        }
    }
}
