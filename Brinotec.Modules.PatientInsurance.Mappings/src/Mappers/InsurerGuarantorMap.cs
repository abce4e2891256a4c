/*
 * Maps insurer guarantors onto the INSURER table. Address fields use a null-string type, and state
 * and insurer-type lookups load through separate selects.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers {
    /// <summary>
    /// Hibernate mapping for the InsurerGuarantor
    /// </summary>
    public class InsurerGuarantorMap : ClassMap<InsurerGuarantor> {
        public InsurerGuarantorMap() {
            // With identity generation, the database assigns IEN on insert.
            Id(x => x.Id).Column( "IEN" ).GeneratedBy.Identity();
            Map( x => x.Name ).Column( "NAME" );
            Map( x => x.Street ).Column( "STREET" ).CustomType( typeof( NullStringType ) );
            Map( x => x.City ).Column( "CITY" ).CustomType( typeof( NullStringType ) );
            Map( x => x.Zip ).Column( "ZIP" ).CustomType( typeof( NullStringType ) );
            // Each lookup loads in its own query, and a missing row leaves the property null.
            References( x => x.State ).Column( "STATE" ).Fetch.Select().NotFound.Ignore();
            References( x => x.InsurerType ).Column( "INSURER_TYPE" ).Fetch.Select().NotFound.Ignore();
            References( x => x.TypeOfInsurer ).Column( "TYPE_OF_INSURER" ).Fetch.Select().NotFound.Ignore();
            Table( "INSURER" );
        }
    }
}
