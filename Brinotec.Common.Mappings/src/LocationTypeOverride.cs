namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The location type override.
    /// </summary>
    public class LocationTypeOverride : IAutoMappingOverride<LocationType>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<LocationType> mapping)
        {
            // Only Code is remapped; the key and other properties keep the automapper's default
            // column names.
            mapping.Table("LOCATION_TYPE");
            // Code is read from the DESIGNATION column.
            mapping.Map(x => x.Code).Column("DESIGNATION");
        }
    }
}
