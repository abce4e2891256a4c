/*
 * Links patients to eligibility modifiers through a child table; RowId is the key and IEN is kept
 * as an ordinary column.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class EligibilityReasonMap : ClassMap<EligibilityReason>
    {
        public EligibilityReasonMap()
        {
            Id(x => x.Id).Column("RowId");
            Map(x => x.Ien).Column("IEN"); 

            References(x=>x.Patient).Column("PATIENT").NotFound.Ignore();
            // Fetch.Select loads the modifier with its own query rather than a join.
            References(x => x.EligibilityModifier).Column("ELIGIBILITY_MODIFIERS").Fetch.Select().NotFound.Ignore();

            Table("ELIGIBILITY_MODIFIERS_9000001C9000001_03401");
        }
    }
}
