/*
 * Adjusts the automapped Employer entity: two properties get explicit column names, the State
 * reference tolerates dangling keys, and DisplayName is not persisted.
 */
namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The employer override.
    /// </summary>
    public class EmployerOverride : IAutoMappingOverride<Employer>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Employer> mapping)
        {
            mapping.Map(x => x.Name).Column("EMPLOYER");
            mapping.Map(x => x.StreetAddressLine2).Column("STREET_ADDRESS_LINE_2");
            // A State key with no matching row loads as a null State instead of making the
            // employer load fail.
            mapping.References(x => x.State).NotFound.Ignore();
            mapping.IgnoreProperty(x => x.DisplayName);
        }
    }
}
