/*
 * Maps an employer group insurance record with its name, number and an owned collection of visit
 * types. The visit types are loaded lazily and keyed by the EMPLOYER_GROUP_INSURANCE column.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;
    public class EmployerGroupInsuranceEntityMap : ClassMap<EmployerGroupInsuranceEntity>
    {
        public EmployerGroupInsuranceEntityMap()
        {
            this.Table("EMPLOYER_GROUP_INSURANCE");
            // The database generates the IEN on insert.
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Identity();

            this.Map(x => x.GroupName).Column("GROUP_NAME").CustomType<NullStringType>();

            this.Map(x => x.GroupNumber).Column("GROUP_NUMBER").CustomType<NullStringType>();

            // AllDeleteOrphan deletes a visit type when it is removed from this collection or when
            // the group is deleted; Inverse means each child's own reference sets the key.
            this.HasMany(x => x.VisitTypes).KeyColumn("EMPLOYER_GROUP_INSURANCE").LazyLoad().Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
