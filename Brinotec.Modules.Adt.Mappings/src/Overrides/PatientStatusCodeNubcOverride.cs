/*
 * Maps PatientStatusCodeNubc onto PATIENT_STATUS_CODE_NUBC, where CODE supplies both the
 * identifier and the Code property, so a loaded row gives both the same value; Inactive is read
 * from RESERVED through ZeroOneType.
 */
using Brinotec.Infrastructure.NHIbernateExtensions;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class PatientStatusCodeNubcOverride : IAutoMappingOverride<Shared.Models.PatientStatusCodeNubc>
    {
        public void Override(AutoMapping<Shared.Models.PatientStatusCodeNubc> mapper)
        {
            mapper.Table("PATIENT_STATUS_CODE_NUBC");
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("SHORT_DESCRIPTION");
            mapper.Map(x => x.Inactive).Column("RESERVED").CustomType<ZeroOneType>();
        }
    }
}
