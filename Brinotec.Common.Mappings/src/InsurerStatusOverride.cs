namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The insurer status.
    /// </summary>
    public class InsurerStatusOverride : IAutoMappingOverride<InsurerStatus>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<InsurerStatus> mapping)
        {
            // Lookup table keyed by CODE, with MEANING as the readable status text.
            mapping.Table("INSURER_SOC_STATUS");
            // Insurer.Status references this key through the STATUS column.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
