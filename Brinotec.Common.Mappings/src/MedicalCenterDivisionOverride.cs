namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The medical center division override.
    /// </summary>
    public class MedicalCenterDivisionOverride : IAutoMappingOverride<MedicalCenterDivision>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<MedicalCenterDivision> mapping)
        {
            // Rows are never updated through this mapping, which is what allows the read-only
            // second-level cache below.
            mapping.ReadOnly();
            // A read-only cache strategy rejects modifications of cached instances.
            mapping.Cache.ReadOnly();
            // Institution is loaded through the INSTITUTION_FILE_POINTER column.
            mapping.References(x => x.Institution).Column("INSTITUTION_FILE_POINTER");
            mapping.Table("MEDICAL_CENTER_DIVISION");
        }
    }
}
