/*
 * Maps flag assignment history entries in PRF_ASSIGNMENT_HISTORY, tying each one to its
 * assignment, an action record and the users who entered and approved it, with a timestamp read
 * through CacheDateTimeType.
 */
using System;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PrfAssignmentHistoryEntityMap : ClassMap<PrfAssignmentHistoryEntity>
    {
        public PrfAssignmentHistoryEntityMap()
	    {
	        Table("PRF_ASSIGNMENT_HISTORY");
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            Map(x => x.Number).Column("NUMBER");
            // A history row whose assignment no longer exists still loads, leaving PrfAssignment
            // null instead of raising an error.
            References(x => x.PrfAssignment).Column("PRF_ASSIGNMENT").NotFound.Ignore();
            Map(x => x.DateTime).Column("DATETIME").CustomType<CacheDateTimeType>();
            References(x => x.Action).Column("ACTION").NotFound.Ignore();
            References(x => x.EnteredBy).Column("ENTERED_BY").NotFound.Ignore();
            References(x => x.ApprovedBy).Column("APPROVED_BY").NotFound.Ignore();
	        Map(x => x.HistoryComments).Column("HISTORY_COMMENTS");
        }

    }
}
