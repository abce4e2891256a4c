/*
 * Maps RequiredFieldName to its table and converts REQUIRED through ZeroOneType. All other
 * properties are left to conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class RequiredFieldNameOverride : IAutoMappingOverride<RequiredFieldName>
    {
        public void Override(AutoMapping<RequiredFieldName> mapping)
        {
            // The column is named explicitly here, while the custom type handles the conversion to
            // Required.
            mapping.Map(x => x.Required).Column("REQUIRED").CustomType(typeof (ZeroOneType));

            mapping.Table("Required_field_name_9009061_11C9009061_1101");
        }
    }
}
