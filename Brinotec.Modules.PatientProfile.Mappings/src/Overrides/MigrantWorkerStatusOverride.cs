/*
 * Maps the MigrantWorkerStatus lookup entity onto a code/meaning table, using CODE as the
 * identifier and MEANING as the Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class MigrantWorkerStatusOverride : IAutoMappingOverride<MigrantWorkerStatus>
    {
        public void Override(AutoMapping<MigrantWorkerStatus> mapping)
        {
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			// MigrantWorkerTypeOverride points at a sibling table whose name begins with this same
			// prefix.
			mapping.Table("MIGRANT_WORKER_QUESTION_DATE_9000001C9000001_84_SOC_MIGRANT_WORKER_STATUS");

        }
    }
}
