/*
 * Configures how FluentNHibernate's automapper maps the PatientsProfile model onto the
 * AG_PATIENT_PROFILE_VIEW view, replacing the conventions it would otherwise apply. One Override
 * call sets the table and schema, eager collections, many-to-one lookups, several components whose
 * fields sit flat in the same view row, two computed SQL formulas and the properties the
 * automapper must skip. Through IViewDefinition the class also reports the view's name and a
 * version. Name repeats the string given to mapping.Table, so renaming the view has to touch both
 * places.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientsProfileOverride : IAutoMappingOverride<PatientsProfile>, IViewDefinition
    {
        #region IAutoMappingOverride<PatientsProfile> Members
        /// <summary>
        /// Runs while the mapping model is built; everything configured here decides the SQL
        /// NHibernate issues whenever a PatientsProfile is loaded.
        /// </summary>
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientsProfile> mapping)
        {
            // Table and Schema together make every profile read target
            // BMW_BSF_VW.AG_PATIENT_PROFILE_VIEW.
            mapping.Table("AG_PATIENT_PROFILE_VIEW");
            mapping.Schema("BMW_BSF_VW");

            #region Patient Profile Basic Domain
            // Alias is a collection of plain values, not entities: each ALIAS_2C2_01 row whose
            // VA_PATIENT equals the profile id adds its ALIAS column as one element.
            // CamelCaseField makes NHibernate fill the camel-case backing field instead of calling
            // the property setter, and Not.LazyLoad loads the values with the profile rather than
            // on first access.
            mapping.HasMany(x => x.Alias)
                .Table("ALIAS_2C2_01")
                .KeyColumn("VA_PATIENT")
                .Element("ALIAS")
                .Access.CamelCaseField()
                .Not.LazyLoad();

            // OtherTribes, LegalDocuments and HealthRecordNumbers follow the same pattern but take
            // their table from the element type's own mapping, joined on its PATIENT column; all
            // three load eagerly, so each profile fetch also queries these tables.
            mapping.HasMany(x => x.OtherTribes)
                .KeyColumn("PATIENT")
                .Access.CamelCaseField()
                .Not.LazyLoad();

            mapping.HasMany(x => x.LegalDocuments)
                .KeyColumn("PATIENT")
                .Access.CamelCaseField()
                .Not.LazyLoad();

            mapping.HasMany(x => x.HealthRecordNumbers)
                .KeyColumn("PATIENT")
                .Access.CamelCaseField()
                .Not.LazyLoad();

            // Alone among these collections, LegalNames adds NotFound.Ignore, so an element row
            // pointing at a missing record is skipped instead of raising an error during load.
            mapping.HasMany(x => x.LegalNames)
                .KeyColumn("PATIENT")
                .Access.CamelCaseField()
                .Not.LazyLoad()
                .NotFound.Ignore();

            // AdvanceDirectives is matched to the profile id through the ADVANCE_DIRECTIVE column
            // rather than PATIENT.
            mapping.HasMany(x => x.AdvanceDirectives)
                .KeyColumn("ADVANCE_DIRECTIVE")
                .Access.CamelCaseField()
                .Not.LazyLoad();

            // NotFound.Ignore turns a key that points at no row into a null property instead of an
            // exception when the profile loads; the same holds for every reference below that uses
            // it.
            mapping.References(x => x.TribeOfMembership).NotFound.Ignore();
            // DateOfDeath is the one top-level date mapped with CacheDateTimeType; the component
            // dates below use CacheDateType, so changing one custom type does not affect the
            // other.
            mapping.Map(x => x.DateOfDeath).CustomType(typeof(CacheDateTimeType));
            mapping.References(x => x.StateOfDeath).NotFound.Ignore();

            // Family has no table of its own: its fields are columns of the same view row with the
            // FAMILY_ prefix. Each reference is loaded by its own select and becomes null if its
            // id matches nothing. NHibernate leaves the whole component null when all of its
            // columns are null, so code reading Family must allow for null.
            mapping.Component(x => x.Family, f =>
            {
                // ReSharper disable PossibleNullReferenceException
                f.References(x => x.FathersBirthState, "FAMILY_FATHERSBIRTHSTATE_ID").Fetch.Select().NotFound.Ignore();
                f.References(x => x.FathersEmployer, "FAMILY_FATHERSEMPLOYER_ID").Fetch.Select().NotFound.Ignore();
                // Free-text columns go through NullStringType and are declared Nullable, so an
                // absent value is accepted at the column level.
                f.Map(x => x.FathersBirthCity, "FAMILY_FATHERS_BIRTH_CITY").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.FathersPhone, "FAMILY_FATHERS_PHONE").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.FathersEmailAddress, "FAMILY_FATHERS_EMAIL_ADDRESS").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.FathersCellPhone, "FAMILY_FATHERS_CELL_PHONE").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.FathersName, "FAMILY_FATHERS_NAME").CustomType(typeof(NullStringType)).Nullable();
                f.References(x => x.MothersBirthState, "FAMILY_MOTHERSBIRTHSTATE_ID").Fetch.Select().NotFound.Ignore();
                f.References(x => x.MothersEmployer, "FAMILY_MOTHERSEMPLOYER_ID").Fetch.Select().NotFound.Ignore();
                f.Map(x => x.MothersBirthCity, "FAMILY_MOTHERS_BIRTH_CITY").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.MothersPhone, "FAMILY_MOTHERS_PHONE").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.MothersEmailAddress, "FAMILY_MOTHERS_EMAIL_ADDRESS").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.MothersCellPhone, "FAMILY_MOTHERS_CELL_PHONE").CustomType(typeof(NullStringType)).Nullable();
                f.Map(x => x.MothersMaidenName, "FAMILY_MOTHERS_MAIDEN_NAME").CustomType(typeof(NullStringType)).Nullable();
                f.References(x => x.SpousesEmployer, "FAMILY_SPOUSESEMPLOYER_ID").Fetch.Select().NotFound.Ignore();
                f.References(x => x.HouseholdIncomePeriod, "FAMILY_HOUSEHOLDINCOMEPERIOD_ID").Fetch.Select().NotFound.Ignore();
                // The household count and income carry no custom type, so the automapper's default
                // type for each property applies.
                f.Map(x => x.NumberInHousehold, "FAMILY_NUMBER_IN_HOUSEHOLD").Nullable();
                f.Map(x => x.TotalHouseholdIncome, "FAMILY_TOTAL_HOUSEHOLD_INCOME").Nullable();
                // ReSharper restore PossibleNullReferenceException
            });

            // Same flat layout under the NEXT_OF_KIN_ prefix; State and Relationship are lookups
            // each loaded by a separate select.
            mapping.Component(x => x.NextOfKin, k =>
            {
                // ReSharper disable PossibleNullReferenceException
                k.References(x => x.State, "NEXT_OF_KIN_STATE_ID").Fetch.Select().NotFound.Ignore();
                k.References(x => x.Relationship, "NEXT_OF_KIN_RELATIONSHIP_ID").Fetch.Select().NotFound.Ignore();
                k.Map(x => x.Name, "NEXT_OF_KIN_NAME").CustomType(typeof(NullStringType)).Nullable();
                k.Map(x => x.City, "NEXT_OF_KIN_CITY").CustomType(typeof(NullStringType)).Nullable();
                k.Map(x => x.ZipCode, "NEXT_OF_KIN_ZIP_CODE").CustomType(typeof(NullStringType)).Nullable();
                k.Map(x => x.StreetAddressLine1, "NEXT_OF_KIN_STREET_ADDRESS_LINE1").CustomType(typeof(NullStringType)).Nullable();
                k.Map(x => x.PhoneNumber, "NEXT_OF_KIN_PHONE_NUMBER").CustomType(typeof(NullStringType)).Nullable();
                k.Map(x => x.WorkPhone, "NEXT_OF_KIN_WORK_PHONE").CustomType(typeof(NullStringType)).Nullable();
                // ReSharper restore PossibleNullReferenceException
            });

            // RHI groups the approval, not-approved, pending, revoked and EIE stages, each with
            // dates, an official name or a user reference; every column is the RHI_ prefix plus
            // the field name, with user references ending in _ID.
            mapping.Component(x => x.RHI, rhi =>
            {
                // ReSharper disable PossibleNullReferenceException
                rhi.References(x => x.ApprovalEnteredupdatedBy, "RHI_APPROVALENTEREDUPDATEDBY_ID").Fetch.Select().NotFound.Ignore();
                rhi.Map(x => x.ApprovalEnteredupdatedDate, "RHI_APPROVAL_ENTEREDUPDATED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.Map(x => x.ApprovedDate, "RHI_APPROVED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.Map(x => x.ApprovingOfficial, "RHI_APPROVING_OFFICIAL").CustomType(typeof(NullStringType)).Nullable();
                rhi.References(x => x.EieEnteredupdatedBy, "RHI_EIEENTEREDUPDATEDBY_ID").Fetch.Select().NotFound.Ignore();
                rhi.Map(x => x.EieEnteredupdatedDate, "RHI_EIE_ENTEREDUPDATED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.References(x => x.NotApprovedEnteredUpdatedBy, "RHI_NOTAPPROVEDENTEREDUPDATEDBY_ID").Fetch.Select().NotFound.Ignore();
                rhi.Map(x => x.NotApprovedEnteredUpdatedDate, "RHI_NOT_APPROVED_ENTERED_UPDATED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.Map(x => x.NotApprovedOfficial, "RHI_NOT_APPROVED_OFFICIAL").CustomType(typeof(NullStringType)).Nullable();
                rhi.Map(x => x.NotApprovedDate, "RHI_NOT_APPROVED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.Map(x => x.PendingDate, "RHI_PENDING_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.References(x => x.PendingEnteredupdatedBy, "RHI_PENDINGENTEREDUPDATEDBY_ID").Fetch.Select().NotFound.Ignore();
                rhi.Map(x => x.PendingEnteredupdatedDate, "RHI_PENDING_ENTEREDUPDATED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.Map(x => x.RevokedDate, "RHI_REVOKED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                rhi.References(x => x.RevokeEnteredupdatedBy, "RHI_REVOKEENTEREDUPDATEDBY_ID").Fetch.Select().NotFound.Ignore();
                rhi.Map(x => x.RevokedOfficial, "RHI_REVOKED_OFFICIAL").CustomType(typeof(NullStringType)).Nullable();
                rhi.Map(x => x.RevokeEnteredupdatedDate, "RHI_REVOKE_ENTEREDUPDATED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                // Because column names are prefix plus field name, the inner Rhi string becomes
                // RHI_RHI.
                rhi.Map(x => x.Rhi, "RHI_RHI").CustomType(typeof(NullStringType)).Nullable();
                rhi.References(x => x.Status, "RHI_STATUS_ID").Fetch.Select().NotFound.Ignore();
                // ReSharper restore PossibleNullReferenceException
            });

            // The notice of privacy practices under short NPP_ names (the automapped ones pass 63
            // characters).
            mapping.Component(x => x.NoticeOfPrivacyPractices, npp =>
            {
                // YesNoType is NHibernate's built-in mapping of a bool to a 'Y' or 'N' character;
                // unlike the rest of this component, these two columns are not marked Nullable.
                npp.Map(x => x.ReceivedByPatient, "NPP_RECEIVED_BY_PATIENT").CustomType(typeof(NHibernate.Type.YesNoType));
                npp.Map(x => x.AcknowledgementSigned, "NPP_ACKNOWLEDGEMENT_SIGNED").CustomType(typeof(NHibernate.Type.YesNoType));
                npp.Map(x => x.ReceivedDate, "NPP_RECEIVED_DATE").CustomType(typeof(CacheDateType)).Nullable();
                npp.Map(x => x.Reason, "NPP_REASON").CustomType(typeof(NullStringType)).Nullable();
                npp.Map(x => x.PrivacyAct, "NPP_PRIVACY_ACT").CustomType(typeof(CacheDateType)).Nullable();
            });

            mapping.Component(x => x.Veteran, vet =>
            {
                // ReSharper disable PossibleNullReferenceException
                vet.Map(x => x.IsVeteran, "VETERAN_IS_VETERAN").CustomType(typeof(YesNullType)).Nullable();
                vet.Map(x => x.ClaimNumber, "VETERAN_CLAIM_NUMBER").CustomType(typeof(NullStringType)).Nullable();
                vet.Map(x => x.ServiceConnected, "VETERAN_SERVICE_CONNECTED").CustomType(typeof(ZeroOneType)).Nullable();
                vet.References(x => x.VietnamServiceIndicated, "VETERAN_VIETNAMSERVICEINDICATED_ID").Fetch.Select().NotFound.Ignore();
                vet.References(x => x.ServiceBranch, "VETERAN_SERVICEBRANCH_ID").Fetch.Select().NotFound.Ignore();
                vet.Map(x => x.ServiceEntryDate, "VETERAN_SERVICE_ENTRY_DATE").CustomType(typeof(CacheDateType)).Nullable();
                vet.Map(x => x.ServiceSeparationDate, "VETERAN_SERVICE_SEPARATION_DATE").CustomType(typeof(CacheDateType)).Nullable();
                vet.Map(x => x.DescriptionOfVaDisability, "VETERAN_DESCRIPTION_OF_VA_DISABILITY").CustomType(typeof(NullStringType)).Nullable();
                vet.Map(x => x.ValidVaCard, "VETERAN_VALID_VA_CARD").CustomType(typeof(ZeroOneType)).Nullable();
                vet.Map(x => x.DateVaCardCopyObtained, "VETERAN_DATE_VA_CARD_COPY_OBTAINED").CustomType(typeof(CacheDateType)).Nullable();
                // ReSharper restore PossibleNullReferenceException
            });

            // Service holds the last service period under the SERVICE_ prefix; its Connected flag
            // shares the ZeroOneType encoding of the veteran flags.
            mapping.Component(x => x.Service, s =>
            {
                s.Map(x => x.Connected, "SERVICE_CONNECTED").CustomType(typeof(ZeroOneType)).Nullable();
                s.Map(x => x.EntryDateLast, "SERVICE_ENTRY_DATE_LAST").CustomType(typeof(CacheDateType)).Nullable();
                s.Map(x => x.SeparationDateLast, "SERVICE_SEPARATION_DATE_LAST").CustomType(typeof(CacheDateType)).Nullable();
                s.References(x => x.BranchLast, "SERVICE_BRANCHLAST_ID").Fetch.Select().NotFound.Ignore();
            });

            // Formula makes PreliminaryCauseOfDeath read-only and computed: NHibernate inlines
            // this subquery in the profile SELECT and never writes it back. ROWID is unqualified,
            // so NHibernate prefixes it with the profile's table alias, linking hospitalization
            // rows through PATIENT_NAME; only rows whose Discharge_TYPE is one of the four listed
            // codes count.
            mapping.Map(x => x.PreliminaryCauseOfDeath).Formula("(select TOP(1)vh.PRELIMINARY_CAUSE_OF_DEATH From bmw.V_HOSPITALIZATION vh where vh.PATIENT_NAME = ROWID and vh.Discharge_TYPE in (15,16,17,18))");
            // Repeats the filter of the previous formula but selects DATE_OF_DISCHARGE through
            // CacheDateType; a change to the filter in one formula has to be made in the other as
            // well.
            mapping.Map(x => x.PreliminaryDateOfDeath).Formula("(select TOP(1)vh.DATE_OF_DISCHARGE From bmw.V_HOSPITALIZATION vh where vh.PATIENT_NAME = ROWID and vh.Discharge_TYPE in (15,16,17,18))").CustomType(typeof(CacheDateType));

            mapping.References(x => x.Pronouns).NotFound.Ignore();

            // LegalSex, GenderIdentity and SexualOrientation are left out of the mapping, so
            // NHibernate neither reads nor writes them; the collections below hold the mapped rows
            // for these topics.
            mapping.IgnoreProperty(x => x.LegalSex);
            mapping.IgnoreProperty(x => x.GenderIdentity);
            mapping.IgnoreProperty(x => x.SexualOrientation);

            // Inverse leaves the PATIENT key to the element side, so adding to this bag does not
            // make NHibernate write the key from here. Subselect fetching fills this bag for every
            // profile returned by one query with a single extra query, and AsBag keeps elements
            // unordered and allows duplicates.
            mapping.HasMany(x => x.GenderIdentities)
                .KeyColumn("PATIENT")
                .Inverse()
                .Fetch.Subselect()
                .AsBag();

            // Same inverse, subselect-fetched bag keyed on PATIENT as GenderIdentities.
            mapping.HasMany(x => x.LegalSexDetails)
                .KeyColumn("PATIENT")
                .Inverse()
                .Fetch.Subselect()
                .AsBag();

            // Same inverse, subselect-fetched bag keyed on PATIENT as GenderIdentities.
            mapping.HasMany(x => x.SexualOrientations)
                .KeyColumn("PATIENT")
                .Inverse()
                .Fetch.Subselect()
                .AsBag();

            // With these two excluded, the Pronouns reference is the only pronoun data this
            // mapping loads.
            mapping.IgnoreProperty(x => x.DisplayPronouns);
            mapping.IgnoreProperty(x => x.PronounsView);
            #endregion

        }
        #endregion

        /// <summary>
        /// Returns the table string passed to mapping.Table, without the schema.
        /// </summary>
        public string Name => "AG_PATIENT_PROFILE_VIEW";

        /// <summary>
        /// Builds a new Version instance on every read of the property.
        /// </summary>
        public Version Version => new Version(3, 0, 0);
    }
}
