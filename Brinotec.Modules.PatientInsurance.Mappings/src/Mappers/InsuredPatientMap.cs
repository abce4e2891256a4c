/*
 * Maps the insurance view of a patient onto the PATIENT table, keyed by IEN. Dates are stored
 * through a Cache date type, and benefit assignments, information releases and MSP surveys load
 * lazily.
 */
using FluentNHibernate;
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers {

    public class InsuredPatientMap : ClassMap<InsuredPatient> {

        public InsuredPatientMap() {
            // Auto-import is off, so HQL must name this class by its fully qualified name.
            HibernateMapping.Not.AutoImport();
            Table( "PATIENT" );
            Id( x => x.Id ).Column( "IEN" );
            // The name is left out of UPDATE statements, so changes to it are never written back.
            Map( x => x.Name ).Column( "NAME_NAME" ).Not.Update();
            Map( x => x.MedReleaseDate ).Column( "OUTPT_MEDRR_RELEASE_DATE" ).CustomType( typeof( CacheDateType ) );
            Map( x => x.MedReleaseRevokedDate ).Column( "MEDRR_RELEASE_REVOKED_DATE" ).CustomType( typeof( CacheDateType ) );
            Map( x => x.UpdatedOn ).Not.Nullable().Column( "DATE_OF_LAST_UPDATE" ).CustomType( typeof( CacheDateType ) );
            Map(Reveal.Member<InsuredPatient>("RegistrationUpdatedOn")).Not.Nullable().Column("DATE_OF_LAST_REG__UPDATE").CustomType(typeof(CacheDateType));
            HasMany( x => x.AssignmentOfBenefits ).KeyColumn( "PATIENT" ).Inverse().Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany( x => x.ReleaseOfInformation ).KeyColumn( "PATIENT" ).Inverse().Cascade.SaveUpdate().LazyLoad().AsBag();
            // Removing a survey from this collection deletes it. Inverse leaves the PATIENT key to
            // the survey side, and surveys load sorted by date given.
            HasMany( x => x.MspSurveys ).KeyColumn( "PATIENT" ).Inverse().Cascade.AllDeleteOrphan().LazyLoad().OrderBy( "DATE_SURVEY_GIVEN" );
            References( x => x.LastUpdatedBy ).Column( "USERLAST_UPDATE" ).Fetch.Select().NotFound.Ignore();
        }

    }

}
