/*
 * Maps the link between an employer group insurance and a visit type, keyed by ROWID, with a
 * visit-specific group number and a required IEN.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers {
    
    public class EmployerGroupInsuranceVisitTypeMap : ClassMap<EmployerGroupInsuranceVisitTypeEntity> {

        public EmployerGroupInsuranceVisitTypeMap() {
                Table( "VISIT_TYPE_9999999_77c9999999_7711" );
                // Assigned ids mean the code must set Id before saving, because NHibernate
                // generates no key here.
                Id( x => x.Id ).Column( "ROWID" ).GeneratedBy.Assigned();
                Map( x => x.GroupNumberVisitSpecific ).Column( "GROUP_NUMBER_VISIT_SPECIFIC" ).CustomType( typeof( Brinotec.Infrastructure.NHIbernateExtensions.NullStringType ) );
                Map(x => x.Ien).Column("IEN").Not.Nullable();
                // If a referenced row is missing, the property is left null instead of throwing.
                References<VisitType>(x => x.VisitType).Column("VISIT_TYPE").NotFound.Ignore();
                References<EmployerGroupInsuranceEntity>(x => x.GroupInsurance).Column( "EMPLOYER_GROUP_INSURANCE" ).NotFound.Ignore();
        }

    }

}
