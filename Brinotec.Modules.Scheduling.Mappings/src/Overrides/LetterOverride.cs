/*
 * Configures how Letter is stored: its table and RowId key, a custom type for GreetingsToParents,
 * and two child collections read from separate tables in the BMW_BSF_VW schema. Both collections
 * join back through the LETTER column. The two plain section properties are left out of the
 * mapping, so only the Data collections are persisted.
 */
using System.Linq;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class LetterOverride : IAutoMappingOverride<Letter>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<Letter> mapping)
        {
            mapping.Table("LETTER");
            mapping.Id(x => x.ID).Column("RowId");
            // GreetingsToParents is stored through the custom ZeroOneType instead of the default
            // mapping for its property type.
            mapping.Map(x => x.GreetingsToParents).CustomType(typeof(Brinotec.Infrastructure.NHIbernateExtensions.ZeroOneType));

            // Not.LazyLoad with Fetch.Select loads this collection with its own SELECT as soon as
            // the letter loads. NotFound.Ignore skips missing rows instead of raising an error.
            // The backing camel-case field is used for access.
            mapping.HasMany(x => x.InitialSectionOfLetterData)
                .Table("INITIAL_SECTION_OF_LETTER_407_5C407_52")
                .Schema("BMW_BSF_VW")
                .KeyColumn("LETTER")
                .Access.CamelCaseField()
                .Not.LazyLoad()
                .Fetch.Select()
                .NotFound.Ignore();

            mapping.HasMany(x => x.FinalSectionOfLetterData)
                .Table("FINAL_SECTION_OF_LETTER_407_5C407_53")
                .Schema("BMW_BSF_VW")
                .KeyColumn("LETTER")
                .Access.CamelCaseField()
                .Not.LazyLoad()
                .Fetch.Select()
                .NotFound.Ignore();

            // These two properties are excluded, so NHibernate neither reads nor writes them.
            mapping.IgnoreProperty(x => x.InitialSectionOfLetter);
            mapping.IgnoreProperty(x => x.FinalSectionOfLetter);
        }
    }
}
