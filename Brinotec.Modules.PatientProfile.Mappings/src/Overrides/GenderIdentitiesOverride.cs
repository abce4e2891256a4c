/*
 * Maps GenderIdentities onto a view in the BMW_BSF_VW schema. It has an explicit identifier
 * column, an entry date handled by CacheDateType, a code column and an entity reference held in
 * Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class GenderIdentitiesOverride : IAutoMappingOverride<GenderIdentities>
    {
        public void Override(AutoMapping<GenderIdentities> mapping)
        {
            mapping.Id(x => x.ID).Column("GENDER_IDENTITY_ENTRY_ID");
            mapping.Map(x => x.DateEntered).Column("DATE_ENTERED").CustomType<CacheDateType>();
            mapping.Map(x => x.Code).Column("GENDER_IDENTITY_ENTRY_IEN");
            // Name is a reference, not text. A GENDER_IDENTITY value without a matching row loads
            // as null rather than failing.
            mapping.References(x => x.Name).Column("GENDER_IDENTITY")
                .NotFound.Ignore();
            // DisplayName stays unmapped, so no column is expected for it in the view.
            mapping.IgnoreProperty(x => x.DisplayName);
            mapping.Table("AG_PATIENT_GENDER_IDENTITY_VIEW");
            mapping.Schema("BMW_BSF_VW");
        }
    }
}
