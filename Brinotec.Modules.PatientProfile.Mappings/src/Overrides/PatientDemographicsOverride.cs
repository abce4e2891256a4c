/*
 * Maps the PatientDemographics model onto the AG_PATIENT_DEMOGRAPHICS_VIEW database view in the
 * BMW_BSF_VW schema by adjusting FluentNHibernate's automapping. It sets up child collections,
 * lookup references, flattened address and emergency-contact components, and custom column types.
 * It also reports the view's name and version through IViewDefinition. The view name is written
 * twice, in the Table call and in Name, so both must change together.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;
using MwModels = Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
	/// <summary>
	/// Implements two interfaces: the automapping override drives the NHibernate mapping, and
	/// IViewDefinition supplies Name and Version.
	/// </summary>
	public class PatientDemographicsOverride : IAutoMappingOverride<MwModels.PatientDemographics>, IViewDefinition
	{
		public void Override(AutoMapping<MwModels.PatientDemographics> mapping)
		{
			// Must match the string returned by Name.
			mapping.Table("AG_PATIENT_DEMOGRAPHICS_VIEW");
			mapping.Schema("BMW_BSF_VW");

			#region Associations
			// Loaded eagerly by a separate select keyed on PATIENT. CamelCaseField makes
			// NHibernate fill the camelCase backing field rather than the property.
			// NotFound.Ignore skips rows whose target is missing instead of throwing.
			mapping.HasMany(x => x.EligibilityModifierReason)
				.KeyColumn("PATIENT")
				.Access.CamelCaseField()
				.Not.LazyLoad()
				.Fetch.Select()
				.NotFound.Ignore();

			// Same key and field access as above, but with no explicit fetch mode, so NHibernate's
			// default fetch applies.
			mapping.HasMany(x => x.PreviousCommunities)
				.KeyColumn("PATIENT")
				.Access.CamelCaseField()
				.Not.LazyLoad();

			mapping.HasMany(x => x.PhrAccessHistory)
				 .KeyColumn("PATIENT")
				 .Access.CamelCaseField()
				 .Not.LazyLoad();
			mapping.HasMany(x => x.PhrHandoutHistory)
				 .KeyColumn("PATIENT")
				 .Access.CamelCaseField()
				 .Not.LazyLoad();

			// The one-to-one is matched through the other entity's Patient property rather than by
			// sharing the primary key.
			mapping.HasOne(x => x.InternetAccessQuestion)
				.PropertyRef(x => x.Patient);

			// Names the column explicitly because it is singular while the property name is
			// plural.
			mapping.Map(x => x.LanguagesEntryDate).Column("LANGUAGE_ENTRY_DATE");

			// Each lookup reference below uses NotFound.Ignore, so a foreign key with no matching
			// row loads as null rather than raising an error.
			mapping.References(x => x.Employer).NotFound.Ignore();
			mapping.References(x => x.ReasonForNoSsn).NotFound.Ignore();
			mapping.References(x => x.SsnVerificationStatus).NotFound.Ignore();
			mapping.References(x => x.Sex).NotFound.Ignore();
			mapping.References(x => x.MaritalStatus).NotFound.Ignore();
			mapping.References(x => x.BirthState).NotFound.Ignore();
			mapping.References(x => x.EmploymentStatus).NotFound.Ignore();
			mapping.References(x => x.ReligiousPreference).NotFound.Ignore();
			mapping.References(x => x.Beneficiary).NotFound.Ignore();
			mapping.References(x => x.EligibilityStatus).NotFound.Ignore();
			mapping.References(x => x.PrimaryLanguage).NotFound.Ignore();
			mapping.References(x => x.PreferredLanguage).NotFound.Ignore();
			mapping.References(x => x.InterpreterRequired).NotFound.Ignore();
			mapping.References(x => x.EnglishProficiency).NotFound.Ignore();
			mapping.References(x => x.PreferredReminderMethod).NotFound.Ignore();

			// Ignored properties are left out of the mapping, so they are never read from or
			// written to the view.
			mapping.IgnoreProperty(x => x.PlaceOfBirth);
			mapping.IgnoreProperty(x => x.Employment);

			mapping.IgnoreProperty(x => x.GenericReminders);
			// LocationOfHome is excluded here; the mapped LocationOfHomeView collection further
			// down loads that data instead.
			mapping.IgnoreProperty(x => x.LocationOfHome);
			#endregion

			#region Components
			// Address is stored as ADDRESS_-prefixed columns on the same view row, not as a
			// separate table.
			mapping.Component(x => x.Address, ad =>
			{
				ad.References(x => x.CurrentCommunity, "ADDRESS_CURRENTCOMMUNITY_ID").Fetch.Select().NotFound.Ignore();
				ad.Map(x => x.StreetLine1, "ADDRESS_STREET_LINE1").CustomType<NullStringType>();
				ad.Map(x => x.StreetLine2, "ADDRESS_STREET_LINE2").CustomType<NullStringType>().Nullable();
				ad.Map(x => x.StreetLine3, "ADDRESS_STREET_LINE3").CustomType<NullStringType>().Nullable();
				ad.Map(x => x.City, "ADDRESS_CITY").CustomType<NullStringType>().Nullable();
				ad.References(x => x.State, "ADDRESS_STATE_ID").NotFound.Ignore().Fetch.Select();
				ad.Map(x => x.ZipCode, "ADDRESS_ZIP_CODE").CustomType<NullStringType>().Nullable();
				ad.Map(x => x.ResidencePhone).CustomType<NullStringType>().Column("ADDRESS_RESIDENCE_PHONE").Nullable();
				ad.Map(x => x.WorkPhone).CustomType<NullStringType>().Column("ADDRESS_WORK_PHONE").Nullable();
				ad.Map(x => x.OtherPhone).CustomType<NullStringType>().Column("ADDRESS_OTHER_PHONE").Nullable();
				ad.Map(x => x.EmailAddress).CustomType<NullStringType>().Column("ADDRESS_EMAIL_ADDRESS").Nullable();
				// The date uses CacheDateType instead of the default date mapping.
				ad.Map(x => x.CommunityJoiningDate).CustomType<CacheDateType>().Column("ADDRESS_COMMUNITY_JOINING_DATE").Nullable();
				ad.Map(x => x.NonUsZipCode, "ADDRESS_NON_US_ZIP_CODE").CustomType<NullStringType>().Nullable();
				ad.References(x => x.PatientResidence, "ADDRESS_RXPATIENTRESIDENCE_ID").NotFound.Ignore().Fetch.Select();
			});

			// Emergency contact fields are likewise flattened into EMERGENCY_CONTACT_-prefixed
			// columns of the same row.
			mapping.Component(x => x.EmergencyContact, ead =>
			{
				ead.References(x => x.Relationship, "EMERGENCY_CONTACT_RELATIONSHIP_ID").Fetch.Select().NotFound.Ignore();
				ead.References(x => x.State, "EMERGENCY_CONTACT_STATE_ID").Fetch.Select().NotFound.Ignore();
				ead.Map(x => x.Name, "EMERGENCY_CONTACT_NAME").CustomType<NullStringType>().Nullable();
				ead.Map(x => x.WorkPhone, "EMERGENCY_CONTACT_WORK_PHONE").CustomType<NullStringType>().Nullable();
				ead.Map(x => x.PhoneNumber, "EMERGENCY_CONTACT_PHONE_NUMBER").CustomType<NullStringType>().Nullable();
				ead.Map(x => x.StreetAddressLine1, "EMERGENCY_CONTACT_STREET_ADDRESS_LINE1").CustomType<NullStringType>().Nullable();
				ead.Map(x => x.City, "EMERGENCY_CONTACT_CITY").CustomType<NullStringType>().Nullable();
				ead.Map(x => x.ZipCode, "EMERGENCY_CONTACT_ZIP_CODE").CustomType<NullStringType>().Nullable();
			});
			#endregion

			#region Many-to-Many
			// Links patients to languages through a separate join view, with PATIENT_ID on the
			// patient side and OTHER_LANGUAGE on the language side.
			mapping.HasManyToMany(x => x.OtherLanguageSpoken)
				.Table("AG_PATIENT_OTHER_LANGUAGES_VIEW")
				.Schema("BMW_BSF_VW")
				.ChildKeyColumn("OTHER_LANGUAGE")
				.ParentKeyColumns.Add("PATIENT_ID")
				.Access.CamelCaseField()
				.Not.LazyLoad()
				.Fetch.Select()
				.NotFound.Ignore();
			#endregion

			// Reads from its own table in the same schema, keyed on PATIENT.
			mapping.HasMany(x => x.LocationOfHomeView)
				.Table("LOCATION_OF_HOME_9000001C9000001_12")
				.Schema("BMW_BSF_VW")
				.KeyColumn("PATIENT")
				.Access.CamelCaseField()
				.Not.LazyLoad()
				.Fetch.Select()
				.NotFound.Ignore();

			// HasNotes goes through ZeroOneType instead of the default boolean mapping.
			mapping.Map(x => x.HasNotes).CustomType<ZeroOneType>();

			// Race and ethnicity rows use the key column VA_PATIENT, not PATIENT like the other
			// collections.
			mapping.HasMany(x => x.RaceInformations)
				.KeyColumn("VA_PATIENT")
				.Access.CamelCaseField()
				.Not.LazyLoad()
				.NotFound.Ignore();
			mapping.HasMany(x => x.EthnicityInformations)
				 .KeyColumn("VA_PATIENT")
				 .Access.CamelCaseField()
				 .Not.LazyLoad()
				 .NotFound.Ignore();
		}
	
		public string Name
		{
			get { return "AG_PATIENT_DEMOGRAPHICS_VIEW"; }
		}

		/// <summary>
		/// Builds a new 3.0.0 Version instance on every read.
		/// </summary>
		public Brinotec.Infrastructure.Version Version
		{
			get { return new Brinotec.Infrastructure.Version(3, 0, 0); }
		}
	}
}
