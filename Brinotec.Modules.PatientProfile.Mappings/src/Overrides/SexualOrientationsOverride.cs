/*
 * Maps SexualOrientations onto a view in the BMW_BSF_VW schema, shaped like GenderIdentities: an
 * entry date handled by CacheDateType, a code column and a Name reference. Unlike
 * GenderIdentities, it keeps the automapper's default identifier.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class SexualOrientationsOverride : IAutoMappingOverride<SexualOrientations>
    {
        public void Override(AutoMapping<SexualOrientations> mapping)
        {
            mapping.Map(x => x.DateEntered).Column("DATE_ENTERED").CustomType<CacheDateType>();
            mapping.Map(x => x.Code).Column("SEXUAL_ORIENTATION_IEN");
            // A SEXUAL_ORIENTATION key with no matching row leaves Name null.
            mapping.References(x => x.Name).Column("SEXUAL_ORIENTATION")
                .NotFound.Ignore();
            mapping.IgnoreProperty(x => x.DisplayName);
            mapping.Table("AG_PATIENT_SEXUAL_ORIENTATION_VIEW");
            mapping.Schema("BMW_BSF_VW");
        }
    }
}
