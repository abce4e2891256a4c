/*
 * Maps the Category lookup onto a code/meaning table, replacing automapped defaults so Id comes
 * from CODE and Name from MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class CategoryOverride : IAutoMappingOverride<Category>
    {
        public void Override(AutoMapping<Category> mapping) {
            // Marked read-only, so NHibernate does not write changes on Category instances back to
            // the table.
            mapping.ReadOnly();
            mapping
                .Id(x => x.Id).Column("CODE");
            mapping
                .Map(x => x.Name).Column("MEANING");
            mapping.Table("CATEGORY_PRIORITIZING_SOC_CATEGORY");
        }
    }
}
