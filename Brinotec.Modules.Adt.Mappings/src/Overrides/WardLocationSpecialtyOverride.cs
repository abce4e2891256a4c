/*
 * Maps WardLocationSpecialty onto SPECIALTY by ROWID, with its name, print name and service.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class WardLocationSpecialtyOverride : IAutoMappingOverride<WardLocationSpecialty>
    {
        public void Override(AutoMapping<WardLocationSpecialty> mapper)
        {
            mapper.Table("SPECIALTY");
            mapper.Id(x => x.ID).Column("ROWID");

            mapper.Map(x => x.Name).Column("NAME");
            mapper.Map(x => x.PrintName).Column("PRINT_NAME");
            // A SERVICE value that points at no existing row yields a null Service instead of an
            // error.
            mapper.References(x => x.Service)
                .Column("SERVICE")
                .NotFound.Ignore();
        }
    }
}
