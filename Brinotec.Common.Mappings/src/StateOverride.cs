namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The state override.
    /// </summary>
    public class StateOverride : IAutoMappingOverride<State>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<State> mapping)
        {
            // Code holds the state abbreviation; the other columns keep the default names.
            mapping.Map(x => x.Code).Column("ABBREVIATION");
        }
    }
}
