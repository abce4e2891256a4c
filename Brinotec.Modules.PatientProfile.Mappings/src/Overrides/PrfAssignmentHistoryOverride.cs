/*
 * Points PrfAssignmentHistory at PRF_ASSIGNMENT_HISTORY, links Assignment through PRF_ASSIGNMENT
 * and maps DateTime to DATETIME; all other members follow automapping defaults.
 */
using System;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class PrfAssignmentHistoryOverride : IAutoMappingOverride<PrfAssignmentHistory>
    {
        public void Override(AutoMapping<PrfAssignmentHistory> mapping)
        {
			mapping.Table("PRF_ASSIGNMENT_HISTORY");
			mapping.References(x => x.Assignment).Column("PRF_ASSIGNMENT").NotFound.Ignore();
			// No custom type is set, so DATETIME uses NHibernate's default handling for the
			// property's type, unlike the Cache date types in the other overrides.
			mapping.Map(x => x.DateTime).Column("DATETIME");

        }
    }
}
