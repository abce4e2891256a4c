/*
 * Maps advance directive entries onto a child table whose rows hang off a parent advance
 * directive. Each row has a key from a custom generator, two lookups that tolerate missing
 * targets, a reason, an entry date and a yes/no directive flag.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;
using NHibernate.Type;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class AdvanceDirectiveEntryMap : ClassMap<AdvanceDirectiveEntry>
    {
        public AdvanceDirectiveEntryMap()
        {
            // The generator is given IEN as its maxColumn and the AdvanceDirective property as its
            // keyProperty; how RowId is built from them is up to that generator.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m =>
            {
                m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "AdvanceDirective");
            });

            References(x => x.AdvanceDirective)
                .Column("ADVANCE_DIRECTIVE")
                .NotFound.Ignore();

            References(x => x.Type)
                .Column("TYPE")
                .Fetch.Select()
                .NotFound.Ignore();

            Map(x => x.Reason)
                .Column("REASON")
                .CustomType<NullStringType>();

            Map(x => x.DateOfEntry)
                .Column("DATE_OF_ENTRY")
                .CustomType<CacheDateType>();

            // YesNoType stores the bool as a single Y or N character.
            Map(x => x.Directive)
                .Column("ADVANCE_DIRECTIVE0")
                .CustomType<YesNoType>();

            Table("DATE_OF_ENTRY_9000040C9000040_11");
        }
    }
}
