namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The type of insurer override.
    /// </summary>
    public class TypeOfInsurerOverride : IAutoMappingOverride<TypeOfInsurer>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapper">
        /// The mapper.
        /// </param>
        public void Override(AutoMapping<TypeOfInsurer> mapper)
        {
            // Lookup table keyed by CODE, with MEANING as the readable insurer type.
            mapper.Table("INSURER_SOC_TYPE_OF_INSURER");
            mapper.Id(x => x.Id).Column("CODE");
            // Code and Id both read the same CODE column.
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
