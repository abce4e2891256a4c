/*
 * Maps PhrHandout the same way PhrAccess is mapped, with a date through CacheDateType and a flag
 * through ZeroOneType, and adds a link to the patient.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PhrHandoutOverride : IAutoMappingOverride<PhrHandout>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PhrHandout> mapping)
        {
            mapping.Table("PHR_HANDOUT_DATE_9000001C9000001_8901");
            mapping.Map(x => x.PhrHandoutDate).Column("PHR_HANDOUT_DATE").CustomType(typeof(CacheDateType));
            mapping.Map(x => x.Handout).Column("HANDOUT").CustomType(typeof(ZeroOneType));
            // If the patient key matches no row, Patient loads as null instead of the load
            // failing.
            mapping.References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
        }
    }
}
