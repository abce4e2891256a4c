/*
 * Maps the ApplicationSubmittedVia lookup onto its code/meaning table, taking the identifier from
 * CODE and the name from MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ApplicationSubmittedViaOverride : IAutoMappingOverride<ApplicationSubmittedVia>
    {
        public void Override(AutoMapping<ApplicationSubmittedVia> mapping)
        {
            // Without these two column overrides, automapping would expect its own default column
            // names, which this table does not use.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("DATE_APPLICATION_SUBMITTED_9000045_11C9000045_1101_SOC_APPLICATION_SUBMITTED_VIA");
        }
    }
}
