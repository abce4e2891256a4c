using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    /// <summary>
    /// Code/meaning lookup for migrant worker type; CODE is the identifier, so duplicate codes
    /// would collide.
    /// </summary>
    public class MigrantWorkerTypeOverride : IAutoMappingOverride<MigrantWorkerType>
    {
        public void Override(AutoMapping<MigrantWorkerType> mapping)
        {
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			// PostgreSQL keeps the first 63 characters of a name, where the full name is the status table's.
			mapping.Table("MIGRANT_WORKER_QUESTION_DATE_9000001C9000001_84_SOC_WORKER_TYPE");

        }
    }
}
