/*
 * Maps AdtFormsType onto a code/meaning lookup table; the CODE column feeds both the identifier
 * and the Code property, and MEANING feeds Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdtFormsTypeOverride : IAutoMappingOverride<AdtFormsType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdtFormsType> mapper)
        {
            mapper.Table("ADT_FORMS_SOC_TYPE");
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
