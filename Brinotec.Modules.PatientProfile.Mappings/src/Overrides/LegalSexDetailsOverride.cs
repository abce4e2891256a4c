/*
 * Maps LegalSexDetails to its table. Its effective and entry dates are stored through
 * CacheDateType, and Name is a reference kept in the LEGAL_SEX column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class LegalSexDetailsOverride : IAutoMappingOverride<LegalSexDetails>
    {
        public void Override(AutoMapping<LegalSexDetails> mapping)
        {
            mapping.Map(x => x.EffectiveDate).Column("EFFECTIVE_DATE").CustomType<CacheDateType>();
            mapping.Map(x => x.DateEntered).Column("DATE_ENTERED").CustomType<CacheDateType>();
            // A LEGAL_SEX key with no matching row leaves Name null rather than making the whole
            // record fail to load.
            mapping.References(x => x.Name)
                .Column("LEGAL_SEX")
                .NotFound.Ignore();
            mapping.Table("LEGAL_SEX_9000001C9000001_9201");

        }
    }
}
