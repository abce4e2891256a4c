/*
 * Maps two entity types onto the same LETTER table and IEN key, so one row can load as either.
 * InitialLetterEntity reads the name, the greeting flag and the letter type. FinalLetterEntity
 * reads only the final section.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class InitialLetterEntityMap : ClassMap<InitialLetterEntity>
    {
        public InitialLetterEntityMap()
        {
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.Name).Column("NAME");
            // GREETINGS_TO_PARENTS is converted through ZeroOneType rather than the default
            // mapping.
            Map(x => x.GreetingsToParents).Column("GREETINGS_TO_PARENTS").CustomType(typeof(ZeroOneType));
            References(x => x.Type).Column("TYPE");
            Table("LETTER");
        }
    }

    /// <summary>
    /// Columns not mapped here, such as NAME, are left out of inserts and updates made through this
    /// entity.
    /// </summary>
    public class FinalLetterEntityMap : ClassMap<FinalLetterEntity>
    {
        public FinalLetterEntityMap()
        {
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.FinalSectionOfLetter).Column("FINAL_SECTION_OF_LETTER");
            Table("LETTER");
        }
    }
}
