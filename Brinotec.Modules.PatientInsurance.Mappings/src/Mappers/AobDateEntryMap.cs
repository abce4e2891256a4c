/*
 * Maps AobDateEntry, a per-patient pair of benefit-assignment dates, onto its table with generated
 * ids and a patient reference.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public sealed class AobDateEntryMap:ClassMap<AobDateEntry>
    {
        public AobDateEntryMap()
        {
            // Ids come from CompositeIncrementGenerator, with IEN as maxColumn and Patient as
            // keyProperty.
            Id(x => x.Id).Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator),
                    m => m
                        .AddParam("maxColumn", "IEN")
                        .AddParam("keyProperty", "Patient"));
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            // Both dates are converted by CacheDateType.
            Map(x => x.AssignBenefitsExpiredDate).Column("ASSIGN_BENEFITS_EXPIRED_DATE").CustomType<CacheDateType>();
            Map(x => x.AssignBenefitsObtainedDate).Column("ASSIGN_BENEFITS_OBTAINED_DATE").CustomType<CacheDateType>();
            Table("ASSIGN_BENEFITS_OBTAINED_DATE_9000001C9000001_71");
           
        }
    }
}
