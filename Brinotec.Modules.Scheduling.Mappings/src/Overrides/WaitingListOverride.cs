/*
 * Adjusts the automapped WaitingList so its clinic comes from CLINIC_OR_WARD and its items are
 * keyed by WAITING_LIST. Other members keep the automapping defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class WaitingListOverride : IAutoMappingOverride<WaitingList>
    {
        public void Override(AutoMapping<WaitingList> mapping)
        {
            mapping.References(x => x.Clinic).Column("CLINIC_OR_WARD");

            // NHibernate fills the collection through the camel-case backing field, such as
            // waitListItems, rather than the property, and loads it with a separate select.
            mapping.HasMany(x => x.WaitListItems)
                .KeyColumn("WAITING_LIST")
                .Access.CamelCaseField()
                .Fetch.Select();
        }
    }
}
