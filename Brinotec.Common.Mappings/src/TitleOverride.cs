using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    /// <summary>
    /// Maps Title to the Title table as a read-only entity, so NHibernate ignores changes to loaded
    /// instances.
    /// </summary>
    public class TitleOverride : IAutoMappingOverride<Title>
    {
        public void Override(AutoMapping<Title> mapping)
        {
            mapping.ReadOnly();
            // Code and Inactive are excluded, so neither is ever loaded or saved.
            mapping.IgnoreProperty(x => x.Code);
            mapping.IgnoreProperty(x => x.Inactive);

            mapping.Table("Title");
        }
    }
}
