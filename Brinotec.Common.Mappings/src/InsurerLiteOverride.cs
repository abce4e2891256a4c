/*
 * Maps InsurerLite onto the INSURER table. IEN serves as both the identifier and Code, and the
 * name and insurer type are also read.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class InsurerLiteOverride : IAutoMappingOverride<InsurerLite>
    {
        public void Override(AutoMapping<InsurerLite> mapping)
        {
            mapping.Table("INSURER");

            mapping.Id(x => x.Id).Column("IEN");
            // Code shares IEN with Id, so it is kept out of INSERT and UPDATE statements to avoid
            // a repeated column.
            mapping.Map(x => x.Code).Column("IEN").Not.Insert().Not.Update();
            mapping.Map(x => x.Name).Column("NAME");
            mapping.IgnoreProperty(x => x.Inactive);
            // This is a plain scalar, not a reference, so no related insurer type entity is
            // loaded.
            mapping.Map(x => x.InsurerTypeId).Column("INSURER_TYPE");
        }
    }
}
