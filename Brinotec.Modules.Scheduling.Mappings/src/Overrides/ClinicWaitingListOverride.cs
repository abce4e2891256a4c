/*
 * Maps ClinicWaitingList onto the BSDX_WAITING_LIST_VIEW view in schema BMW_BSF_VW and keeps
 * IsInfoWindowOpen out of persistence; it also reports that view's name and version through
 * IViewDefinition.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure;
    using Brinotec.Modules.Scheduling.Models;

    public class ClinicWaitingListOverride : IAutoMappingOverride<ClinicWaitingList>, IViewDefinition
    {
        public void Override(AutoMapping<ClinicWaitingList> mapping)
        {
            mapping.IgnoreProperty(x => x.IsInfoWindowOpen);

            mapping.Table("BSDX_WAITING_LIST_VIEW");
            mapping.Schema("BMW_BSF_VW");
        }

        #region IViewDefinition

        public string Name
        {
            get
            {
                // This literal repeats the one passed to Table, so both must change together for
                // the reported name to match the mapped view.
                return "BSDX_WAITING_LIST_VIEW";
            }
        }

        public Version Version
        {
            get
            {
                return new Version(3, 0, 0);
            }
        }

        #endregion
    }
}
