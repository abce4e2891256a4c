/*
 * Redirects Pronouns from its default table to the AG_PRONOUNS_VIEW view in the BMW_BSF_VW schema,
 * while its columns keep the automapper's conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PronounsOverride : IAutoMappingOverride<Pronouns>
    {
        public void Override(AutoMapping<Pronouns> mapping)
        {
            mapping.Schema("BMW_BSF_VW");
            mapping.Table("AG_PRONOUNS_VIEW");
        }
    }
}
