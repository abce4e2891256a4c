/*
 * Maps the Languages entity by column name, pairing Code with IEN, Name with LANGUAGE_01 and each
 * ISO code with its column; the table and identifier keep automapping defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class LanguagesOverride : IAutoMappingOverride<Languages>
    {
        public void Override(AutoMapping<Languages> mapping)
        {
			mapping.Map(x => x.Code).Column("IEN");
			mapping.Map(x => x.Name).Column("LANGUAGE_01");
			mapping.Map(x => x.Iso6391Code).Column("ISO_6391_CODE");
			mapping.Map(x => x.Iso6392Code).Column("ISO_6392_CODE");
			// DisplayName is left out of persistence, so no column is read or written for it.
			mapping.IgnoreProperty(x => x.DisplayName);

        }
    }
}
