/*
 * Maps the HomelessType lookup entity onto its own code/meaning table, with CODE as the identifier
 * and MEANING as the Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class HomelessTypeOverride : IAutoMappingOverride<HomelessType>
    {
        public void Override(AutoMapping<HomelessType> mapping)
        {
			// The column pairing here matches HomelessStatus, so only the table name tells the two
			// lookups apart.
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			mapping.Table("HOMELESS_STATUS_QUESTION_DATE_9000001C9000001_85_SOC_HOMELESS_TYPE");

        }
    }
}
