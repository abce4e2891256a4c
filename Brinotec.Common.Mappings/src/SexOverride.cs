namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;


    /// <summary>
    /// The sex override.
    /// </summary>
    public class SexOverride : IAutoMappingOverride<Sex>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Sex> mapping)
        {
            // Lookup keyed by CODE, with MEANING as the readable text for each sex code.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // Table name given explicitly; it does not follow the class name.
            mapping.Table("VA_PATIENT_SOC_SEX");
        }
    }
}
