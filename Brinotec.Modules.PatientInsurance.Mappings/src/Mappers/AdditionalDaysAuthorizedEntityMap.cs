/*
 * Maps AdditionalDaysAuthorizedEntity to its table with an explicit ClassMap: ids come from a
 * custom generator, the parent encounter is a many-to-one reference, and the rest are scalar
 * columns, with dates converted by CacheDateType.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class AdditionalDaysAuthorizedEntityMap : ClassMap<AdditionalDaysAuthorizedEntity>
    {
        public AdditionalDaysAuthorizedEntityMap()
        {
            // RowId is filled by CompositeIncrementGenerator, which is given IEN as its maxColumn
            // and AuthorizationEncounter as its keyProperty.
            Id(x => x.Id).Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator),
                    m => m
                        .AddParam("maxColumn", "IEN")
                        .AddParam("keyProperty", "AuthorizationEncounter"));
            // If the referenced encounter row is missing, the property loads as null instead of
            // throwing.
            References(x => x.AuthorizationEncounter).Column("ENCOUNTER_DATE_9000046C9000046_11").NotFound.Ignore();
            Map(x => x.DateAuthObtained).Column("DATE_AUTH_OBTAINED").CustomType<CacheDateType>();
            Map(x => x.ReferenceNumber).Column("REFERENCE_NUMBER");
            Map(x => x.ContactPerson).Column("CONTACT_PERSON");
            Map(x => x.ContactPhone).Column("CONTACT_PHONE");
            Map(x => x.ContactEmail).Column("CONTACT_EMAIL");
            Map(x=>x.ContactFax).Column("CONTACT_FAX");
            Map(x => x.NumberOfDaysAuthorized).Column("NUMBER_OF_DAYS_AUTHORIZED");
            Map(x => x.NumberOfVisitsAuthorized).Column("NUMBER_OF_VISITS_AUTHORIZED");
            // Notes are left out of INSERT statements, so a value set on a new entity is written
            // only by a later update.
            Map(x => x.AdditionalDaysNotes).Column("ADDITIONAL_DAYS_NOTES").Not.Insert();
            Table("ADDITIONAL_DAYS_AUTHORIZED_9000046_11C9000046_1201");
        }
    }
}
