/*
 * Maps flag assignments in PRF_ASSIGNMENT to PrfAssignmentEntity, linking a patient to local and
 * national flag records through two separate columns, with owner and originating sites as further
 * references.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PrfAssignmentEntityMap : ClassMap<PrfAssignmentEntity>
    {
        public PrfAssignmentEntityMap()
	    {
	        Table("PRF_ASSIGNMENT");
            // Identity generation lets the database assign RowId at insert, so Id is unset until
            // the row is flushed.
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            Map(x => x.Number).Column("NUMBER");
            References(x => x.Patient).Column("PATIENT_NAME");
            // NotFound.Ignore sets the property to null when the referenced row is missing rather
            // than throwing, so either flag column may point nowhere.
            References(x => x.LocalFlag).Column("FLAG_NAME_Local_Flag").NotFound.Ignore();
            References(x => x.NationFlag).Column("FLAG_NAME_National_Flag").NotFound.Ignore();
            Map(x => x.Status).Column("STATUS").CustomType<ZeroOneType>();
            References(x => x.OwnerSite).Column("OWNER_SITE").NotFound.Ignore();
            References(x => x.OriginatingSite).Column("ORIGINATING_SITE").NotFound.Ignore();
            Map(x => x.ReviewDate).CustomType<CacheDateType>().Column("REVIEW_DATE");
	        Map(x => x.AssignmentNarrative).Column("ASSIGNMENT_NARRATIVE");
        }

    }
}
