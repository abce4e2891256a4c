namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The facility override.
    /// </summary>
    public class FacilityOverride : IAutoMappingOverride<Facility>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Facility> mapping)
        {
            // This reads the same NAME_NAME column that Location maps to Name.
            mapping.Map(x => x.Name).Column("NAME_NAME");
            mapping.Map(x => x.Code).Column("Code");

            // Shares the LOCATION table with the Location mapping, exposing a different set of its
            // columns.
            mapping.Table("LOCATION");
        }
    }
}
