/*
 * Maps the PrfAssignmentHistoryAction lookup entity to PRF_ASSIGNMENT_HISTORY_SOC_ACTION, with
 * CODE as its identifier and MEANING as its Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class PrfAssignmentHistoryActionOverride : IAutoMappingOverride<PrfAssignmentHistoryAction>
    {
        public void Override(AutoMapping<PrfAssignmentHistoryAction> mapping)
        {
			// The table is set before the columns here, unlike the sibling lookups, but each call
			// only adjusts the same mapping object.
			mapping.Table("PRF_ASSIGNMENT_HISTORY_SOC_ACTION");
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");

        }
    }
}
