/*
 * Maps patient aliases to a child table keyed by RowId, each row holding one alias name and a link
 * to its patient.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class AliasMap : ClassMap<Alias>
    {
        public AliasMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m =>
            {
                m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient");
            });

            // NotFound.Ignore leaves Patient null instead of throwing when the VA_PATIENT value
            // matches no existing row.
            References(x => x.Patient)
                .Column("VA_PATIENT")
                .NotFound.Ignore();

            Map(x => x.Name)
                .Column("ALIAS");

            Table("ALIAS_2C2_01");
        }
    }
}
