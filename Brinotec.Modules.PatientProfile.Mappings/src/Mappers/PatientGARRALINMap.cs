/*
 * Maps the PatientGARRALIN entity onto columns of the PATIENT table for NHibernate, using a key
 * borrowed from the owning Patient. Scalar fields, including several non-public members, become
 * columns. Lookup fields become many-to-one references that load by separate selects. Father,
 * mother, tribal and death details are grouped into component objects stored in the same row.
 * Child rows in other tables are lazy bags keyed back to this record, and their cascade settings
 * decide whether removing a child from a bag deletes it. Updates write only the columns that
 * changed.
 */
using System;
using FluentNHibernate;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;
using NHibernate.Type;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class PatientGARRALINMap : ClassMap<PatientGARRALIN>
    {
        public PatientGARRALINMap()
        {
            // The key is never generated here: it is taken from the associated Patient, so a
            // PatientGARRALIN row shares its IEN with that patient and cannot be saved before the
            // Patient reference is set.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");

            // Not.Update keeps NAME out of UPDATE statements, so the patient link is written once
            // on insert and later reassignment of Patient is not persisted.
            References(x => x.Patient).Column("NAME").Not.Update();
            // The three timestamps are marked not-null, so each must be set before the entity is
            // saved.
            Map(x => x.EstablishedOn).Not.Nullable().Column("DATE_ESTABLISHED").CustomType(typeof(CacheDateType));
            // Reveal.Member maps a non-public member by its name string; renaming the property
            // without changing this string breaks configuration when the session factory is built.
            Map(Reveal.Member<PatientGARRALIN>("RegistrationUpdatedOn")).Not.Nullable().Column("DATE_OF_LAST_REG__UPDATE").CustomType(typeof(CacheDateType));
            Map(x => x.UpdatedOn).Not.Nullable().Column("DATE_OF_LAST_UPDATE").CustomType(typeof(CacheDateType));
            Map(x => x.TotalHouseholdIncome).Column("TOTAL_HOUSEHOLD_INCOME");
            Map(x => x.NumberInHousehold).Column("NUMBER_IN_HOUSEHOLD");
            Map(x => x.EmailAddress).Column("CURRENT_EMAIL_ADDRESS").CustomType(typeof(NullStringType));
            // YesNoType stores the boolean as a single 'Y' or 'N' character rather than a numeric
            // column.
            Map(x => x.SendGenericInformation).Column("SEND_GENERIC_INFORMATION").CustomType(typeof(YesNoType));
            Map(x => x.PrivacyAct).Column("PRIVACY_ACT").CustomType(typeof(CacheDateType));

            // NotFound.Ignore turns a pointer to a missing lookup row into null instead of an
            // exception on load, and Fetch.Select loads each reference with its own query rather
            // than a join.
            References(x => x.RxPatientResidence).Column("RX_PATIENT_RESIDENCE").NotFound.Ignore().Fetch.Select();
            References(x => x.LastUpdatedBy).Not.Nullable().Column("USERLAST_UPDATE").NotFound.Ignore().Fetch.Select();
            References(x => x.EstablishingUser).Column("ESTABLISHING_USER").NotFound.Ignore().Fetch.Select();
            References(x => x.PreferredReminderMethod).Column("PREFERRED_REMINDER_METHOD").Fetch.Select().NotFound.Ignore();
            References(x => x.HouseholdIncomePeriod).Column("HOUSEHOLD_INCOME_PERIOD").Fetch.Select().NotFound.Ignore();
            References(x => x.SpousesEmployer).Column("SPOUSES_EMPLOYER_NAME").Fetch.Select().NotFound.Ignore();
            References(x => x.EligibilityStatus).Column("ELIGIBILITY_STATUS").Fetch.Select().NotFound.Ignore();
            References(x => x.ReasonForNoSSN).Column("REASON_FOR_NO_SSN").NotFound.Ignore().Fetch.Select();
            References(x => x.SsnVerificationStatus).Column("SSN_VERIFICATION_STATUS").NotFound.Ignore().Fetch.Select();

            Map(x => x.PreferredName).Column("PREFERRED_NAME").CustomType(typeof(NullStringType));
            References(x => x.Pronouns).Column("PRONOUNS").NotFound.Ignore().Fetch.Select();
            Map(x => x.PronounsOther).Column("PRONOUNS_OTHER").CustomType(typeof(NullStringType));

            // Father and Mother use the same component type, and each gets its own set of prefixed
            // columns in the PATIENT row. NHibernate reads a component as null when all of its
            // columns are null.
            Component(x => x.Father, f =>
            {
                f.Map(x => x.BirthCity, "FATHERS_CITY_OF_BIRTH");
                f.Map(x => x.Phone, "FATHERS_PHONE");
                f.Map(x => x.CellPhone, "FATHERS_CELL_PHONE");
                f.Map(x => x.EmailAddress, "FATHERS_EMAIL_ADDRESS");
                f.References(x => x.BirthState, "FATHERS_STATE_OF_BIRTH").Fetch.Select().NotFound.Ignore();
                f.References(x => x.Employer, "FATHERS_EMPLOYER_NAME").Fetch.Select().NotFound.Ignore();
            });
            Component(x => x.Mother, f =>
            {
                f.Map(x => x.BirthCity, "MOTHERS_CITY_OF_BIRTH");
                f.Map(x => x.Phone, "MOTHERS_PHONE");
                f.Map(x => x.CellPhone, "MOTHERS_CELL_PHONE");
                f.Map(x => x.EmailAddress, "MOTHERS_EMAIL_ADDRESS");
                f.References(x => x.BirthState, "MOTHERS_STATE_OF_BIRTH").Fetch.Select().NotFound.Ignore();
                f.References(x => x.Employer, "MOTHERS_EMPLOYER_NAME").Fetch.Select().NotFound.Ignore();
            });

            // The tribal component holds both row columns and a child collection, so its fields
            // live partly in PATIENT and partly in the child table keyed by PATIENT.
            Component(x => x.TribalMembership, z =>
            {
                z.References(x => x.Tribe).Column("TRIBE_OF_MEMBERSHIP").Fetch.Select().NotFound.Ignore();
                z.Map(x => x.EnrollmentNumber).Column("TRIBAL_ENROLLMENT_NO_");
                z.Map(x => x.TribeQuantum).Column("TRIBE_QUANTUM");
                z.Map(x => x.IndianBloodQuantum).Column("INDIAN_BLOOD_QUANTUM");
                // Inverse means the child rows own the PATIENT key, so each child must point back
                // to this record. AllDeleteOrphan deletes a tribe entry once it is removed from
                // the collection.
                z.HasMany(x => x.OtherTribes).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().NotFound.Ignore();

            });

            Map(Reveal.Member<PatientGARRALIN>("DescriptionOfVaDisability")).Column("DESCRIPTION_OF_VA_DISABILITY");
            Map(Reveal.Member<PatientGARRALIN>("ValidVaCard")).Column("VALID_VA_CARD").CustomType(typeof(YesNoType));
            Map(Reveal.Member<PatientGARRALIN>("DateVaCardCopyObtained")).Column("DATE_VA_CARD_COPY_OBTAINED").CustomType(typeof(CacheDateType));
            Map(Reveal.Member<PatientGARRALIN>("VaInfoUpdated")).Column("VETERAN_INFO_EDITED_DATE").CustomType(typeof(CacheDateType));
            // The two-type overload of Reveal.Member gives the referenced type explicitly, which
            // References needs to build a many-to-one to Relationship for a hidden member.
            References(Reveal.Member<PatientGARRALIN, Relationship>("EmergencyContactRelationToPatient")).Column("EC_RELATIONSHIP").Fetch.Select().NotFound.Ignore();
            References(Reveal.Member<PatientGARRALIN, Relationship>("NextOfKinRelationToPatient")).Column("NOK_RELATIONSHIP").Fetch.Select().NotFound.Ignore();
            Map(Reveal.Member<PatientGARRALIN>("OtherPhone")).Column("OTHER_PHONE").Nullable();
            Map(Reveal.Member<PatientGARRALIN>("NonUsZipCode")).Column("POSTAL_CODE_NONUS").Nullable();

            References(Reveal.Member<PatientGARRALIN, Beneficiary>("DemographicsBeneficiary")).Column("CLASSIFICATIONBENEFICIARY").Fetch.Select().NotFound.Ignore();
            References(Reveal.Member<PatientGARRALIN, Employer>("DemographicsEmployer")).Column("EMPLOYER_NAME").Fetch.Select().NotFound.Ignore();
            References(Reveal.Member<PatientGARRALIN, EmploymentStatus>("DemographicsEmploymentStatus")).Column("EMPLOYMENT_STATUS").Fetch.Select().NotFound.Ignore();

            // The community is kept both as a pointer and as free text in separate columns.
            // Neither is derived from the other here.
            References(x => x.CurrentCommunity).Column("CURRENT_RESIDENCE_PTR").Fetch.Select().NotFound.Ignore();
            Map(x => x.CurrentCommunityText).Column("CURRENT_COMMUNITY").CustomType(typeof(NullStringType));
            Map(x => x.CommunityJoiningDate).Column("CURRENT_RESIDENCE_DATE").CustomType(typeof(CacheDateType));

            Component(x => x.Death, z =>
            {
                z.Map(x => x.DeathCertificateNo).Column("DEATH_CERTIFICATE_NO_").CustomType(typeof(NullStringType));
                // Unlike StateOfDeath, this reference has no NotFound.Ignore, so a value pointing
                // at a missing row raises an error when the reference is loaded instead of
                // becoming null.
                z.References(x => x.UnderlyingCauseOfDeath).Column("UNDERLYING_CAUSE_OF_DEATH").Fetch.Select();
                z.References(x => x.StateOfDeath).Column("STATE_OF_DEATH").Fetch.Select().NotFound.Ignore();
            });

            // These bags cascade only save and update: new or changed children are saved with this
            // record, but removing one from the bag leaves its row in place. Each bag loads on
            // first access.
            HasMany(x => x.HealthRecords).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany(x => x.NoticeOfPrivacyPractice).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany(x => x.RestrictedHealthInformation).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany(x => x.LanguagesEntries).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany(x => x.MigrantWorkerQuestions).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany(x => x.HomelessStatusQuestions).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            // AllDeleteOrphan bags delete children removed from the collection, and deleting this
            // record deletes them too.
            HasMany(x => x.LegalDocuments).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            HasMany(x => x.LegalNames).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().AsBag().NotFound.Ignore();
            HasMany(x => x.PreviousCommunities).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            HasMany(x => x.InternectAccessQuestions).Inverse().KeyColumn("PATIENT").Cascade.SaveUpdate().LazyLoad().AsBag();
            HasMany(x => x.EligibilityReasons).Inverse().KeyColumn("PATIENT").NotFound.Ignore().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            HasMany(x => x.PreviousMailAddresses).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            HasMany(x => x.PhrAccessHistory).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            HasMany(x => x.PhrHandoutHistory).Inverse().KeyColumn("PATIENT").Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            // Hospitalizations link back through PATIENT_NAME rather than PATIENT, so their
            // foreign key lives in a differently named column.
            HasMany(x => x.Hospitalizations).Inverse().KeyColumn("PATIENT_NAME").Cascade.AllDeleteOrphan().LazyLoad().AsBag();

            Table("PATIENT");
            // With DynamicUpdate, each UPDATE lists only modified properties, so columns this
            // session did not change are not rewritten from the loaded values.
            DynamicUpdate();
        }
    }
}
