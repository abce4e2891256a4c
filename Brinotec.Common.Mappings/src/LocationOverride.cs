namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The location override.
    /// </summary>
    public class LocationOverride : IAutoMappingOverride<Location>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Location> mapping)
        {
            mapping.Table("LOCATION");
            // The key is the NAME column, while the readable name comes from NAME_NAME; the two
            // are easy to swap by mistake.
            mapping.Id(x => x.ID).Column("NAME");
            mapping.Map(x => x.Name).Column("NAME_NAME");
            // Facility also maps the LOCATION table and reads NAME_NAME.
            mapping.Map(x => x.ShortName).Column("SHORT_NAME");
        }
    }
}
