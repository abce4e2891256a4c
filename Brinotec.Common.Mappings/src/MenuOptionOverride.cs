/*
 * Maps MenuOption read-only onto the OPTION_19 table, with its two lock properties bound to
 * explicitly named columns.
 */
namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    using NHibernate.Cache;

    /// <summary>
    /// The menu option.
    /// </summary>
    public class MenuOptionOverride : IAutoMappingOverride<MenuOption>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<MenuOption> mapping)
        {
            // Marks the class immutable, so NHibernate never writes changes to loaded menu options
            // back to the table.
            mapping.ReadOnly();
            mapping.Map(x => x.LockKey).Column("LOCK");
            mapping.Map(x => x.NegativeLockKey).Column("REVERSENEGATIVE_LOCK");
            mapping.Table("OPTION_19");
        }
    }
}
