/*
 * Maps PurposeOfVisit to the appointment purpose-of-visit code table during automapping, loading
 * each row's CODE as Id and its MEANING as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class PurposeOfVisitOverride : IAutoMappingOverride<PurposeOfVisit>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PurposeOfVisit> mapping)
        {
            mapping.Table("APPOINTMENT_2C2_98_SOC_PURPOSE_OF_VISIT");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
