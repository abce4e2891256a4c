/*
 * Maps PersonSearch onto NEW_PERSON. Two columns are converted by custom types, and the Title and
 * ServiceSection references load as null when their targets are missing.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class PersonSearchOverride : IAutoMappingOverride<PersonSearch>
    {
        public void Override(AutoMapping<PersonSearch> mapping)
        {
            mapping.Map(x => x.IsProvider).Column("PROVIDER_KEY").CustomType(typeof (ZeroOneType));
            // Uses CacheDateType, not the CacheDateTimeType used for timestamps elsewhere.
            mapping.Map(x => x.InactiveDate).Column("INACTIVE_DATE").CustomType(typeof(CacheDateType));
            mapping.References(x => x.Title).NotFound.Ignore();
            // The SERVICESECTION column replaces the automapper's default foreign-key column name.
            mapping.References(x => x.ServiceSection).Column("SERVICESECTION").NotFound.Ignore();
            // DisplayName is never selected or written.
            mapping.IgnoreProperty(x => x.DisplayName);

            mapping.Table("NEW_PERSON");
        }
    }
}
