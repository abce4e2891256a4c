/*
 * Maps PatientOtherLanguages to its table, takes the identifier from the IEN column and links each
 * row to the language spoken.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class OtherLanguageOverride : IAutoMappingOverride<PatientOtherLanguages>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientOtherLanguages> mapping)
        {
            mapping.Id(x => x.ID).Column("IEN");
            // If the stored language key matches no row, OtherLanguageSpoken loads as null rather
            // than raising an error.
            mapping.References(x => x.OtherLanguageSpoken).Column("OTHER_LANGUAGE_SPOKEN").NotFound.Ignore();
            mapping.Table("OTHER_LANGUAGE_SPOKEN_9000001_86c9000001_8605");
        }
    }
}
