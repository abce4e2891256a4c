namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The insurer screen display.
    /// </summary>
    public class InsurerScreenDisplayOverride : IAutoMappingOverride<InsurerScreenDisplay>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<InsurerScreenDisplay> mapping)
        {
            // Lookup table: the stored CODE is the key and MEANING is the text shown for it.
            mapping.Table("INSURER_SOC_SCREEN_DISPLAY");
            // The key is taken as stored and no generator is configured here, so new rows must
            // carry their own CODE.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
