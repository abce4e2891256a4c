/*
 * Points the automapped Race entity at its code column and its inactive-flag column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class RaceOverride : IAutoMappingOverride<Race>
    {
        public void Override(AutoMapping<Race> mapping)
        {
            mapping.Map(x => x.Code).Column("HL7_VALUE");
            // Inactive is read and written through ZeroOneType rather than the default conversion
            // for its property type, and it is stored in the INACTIVE column.
            mapping.Map(x => x.Inactive).Column("INACTIVE").CustomType(typeof(ZeroOneType));
        }
    }
}
