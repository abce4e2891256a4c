/*
 * Maps guarantor eligibility rows onto their table, one row per guarantor entry with a start date
 * and an end date. Row ids come from CompositeIncrementGenerator, which is given IEN as its max
 * column and GuarantorEntry as its key property.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using Domain.Domain;
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;

    public class PatientGuarantorEligibilityMap : ClassMap<PatientGuarantorEligibility>
    {
        public PatientGuarantorEligibilityMap()
        {
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator), m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "GuarantorEntry"));
            
            // If the guarantor row is missing, the reference loads as null instead of raising an
            // error.
            References(x => x.GuarantorEntry).Column("GUARANTOR_9000043C9000043_0101").NotFound.Ignore();
            Map(x => x.StartDate).Column("EFFECTIVE_DATE").CustomType<CacheDateType>();
            Map(x => x.EndDate).Column("ENDING_DATE").CustomType<CacheDateType>();

            Table("EFFECTIVE_DATE_9000043_0101C9000043_0111");
        }
    }
}
