/*
 * Maps Person onto NEW_PERSON, converting the provider flag and the inactive date through custom
 * types from the infrastructure extensions, and leaving NickName and DisplayName unmapped.
 */
namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;

    /// <summary>
    /// The person override.
    /// </summary>
    public class PersonOverride : IAutoMappingOverride<Person>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Person> mapping)
        {
            mapping.Map(x => x.IsProvider).Column("PROVIDER_KEY").CustomType<ZeroOneType>();
            // InactiveDate is read through CacheDateType instead of the default date mapping, so
            // the column's stored format must be one that type accepts.
            mapping.Map(x => x.InactiveDate).Column("INACTIVE_DATE").CustomType<CacheDateType>();
            mapping.References(x => x.Title).NotFound.Ignore();
            mapping.IgnoreProperty(x => x.NickName);
            mapping.IgnoreProperty(x => x.DisplayName);
            mapping.Table("NEW_PERSON");
        }
    }
}
