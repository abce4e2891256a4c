/*
 * Maps AdtForms onto ADT_FORMS with explicit columns, a lookup reference for its type and a custom
 * conversion for the locked flag.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using NHIbernateExtensions = Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdtFormsOverride : IAutoMappingOverride<AdtForms>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdtForms> mapper)
        {
            mapper.Table("ADT_FORMS");
            mapper.Id(x => x.ID).Column("IEN");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.Map(x => x.ReportTitle).Column("REPORT_TITLE");
            // NotFound.Ignore leaves Type null when the TYPE value matches no AdtFormsType row,
            // instead of raising an error on load.
            mapper.References(x => x.Type).Column("TYPE").NotFound.Ignore();
            mapper.Map(x => x.Locked).Column("LOCKED").CustomType(typeof(NHIbernateExtensions.ZeroOneType));
        }
    }
}
