/*
 * Maps the ApplicationStatus lookup onto a code/meaning table, with CODE as the identifier and
 * MEANING as the display name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ApplicationStatusOverride : IAutoMappingOverride<ApplicationStatus>
    {
        public void Override(AutoMapping<ApplicationStatus> mapping)
        {
            // The key is read from CODE rather than the column automapping would pick by default.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("STATUS_DATE_9000045_1101C9000045_110101_SOC_STATUS");
        }
    }
}
