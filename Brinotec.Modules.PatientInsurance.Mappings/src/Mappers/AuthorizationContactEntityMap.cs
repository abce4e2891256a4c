/*
 * Maps one contact entry recorded against an authorization encounter. It holds the date, email,
 * fax, phone, person and notes. RowId comes from CompositeIncrementGenerator, keyed on the
 * encounter reference.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class AuthorizationContactEntityMap : ClassMap<AuthorizationContactEntity>
    {
        public AuthorizationContactEntityMap()
        {
            this.Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(
                    typeof(CompositeIncrementGenerator),
                    m =>
                    {
                        m.AddParam("maxColumn", "IEN");
                        m.AddParam("keyProperty", "AuthorizationEncounter");
                    });

            // The encounter must be assigned before saving because the RowId generator reads it,
            // and a missing encounter row loads as null.
            this.References(x => x.AuthorizationEncounter).Column("ENCOUNTER_DATE_9000046C9000046_11").NotFound.Ignore();
            this.Map(x => x.ContactDate).Column("CONTACT_DATE").CustomType<CacheDateType>();
            this.Map(x => x.ContactEmail).Column("CONTACT_EMAIL");
            this.Map(x => x.ContactFax).Column("CONTACT_FAX");
            // Not.Insert leaves CONTACT_NOTES out of INSERT statements, so notes set on a new
            // entity are not written when it is first saved; only UPDATE statements carry this
            // column.
            this.Map(x => x.ContactNotes).Column("CONTACT_NOTES").Not.Insert();
            this.Map(x => x.ContactPerson).Column("CONTACT_PERSON");
            this.Map(x => x.ContactPhone).Column("CONTACT_PHONE");

            this.Table("AUTHORIZATION_CONTACTS_9000046_11C9000046_1101");
        }
    }
}
