/*
 * Maps the Patient entity onto the VA_PATIENT table with Fluent NHibernate, so that sessions can
 * load and save patients. The constructor declares the identity key and a one-to-one link. It also
 * declares scalar columns, some reached through non-public members, and three lazily loaded child
 * collections. Several components are flattened into the same row: demographics, home address,
 * emergency contact and next of kin (each with its own nested address), and veteran data. Lookup
 * references ignore missing target rows, and custom types convert the stored formats of dates,
 * flags and strings.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
	using System;
	using Domain.Domain;
    using FluentNHibernate;
    using FluentNHibernate.Mapping;
	using FluentNHibernate.MappingModel;
	using FluentNHibernate.MappingModel.ClassBased;
	using Infrastructure.NHIbernateExtensions;
	using NHibernate.Type;

	public sealed class PatientMap : ClassMap<Patient>
	{
	    public PatientMap()
	    {
	        Table("VA_PATIENT");
			// With auto-import off, HQL queries must name this class by its fully qualified name,
			// so it cannot clash with any other mapped class called Patient.
			HibernateMapping.Not.AutoImport();
			// Dynamic update makes each UPDATE statement list only the columns whose values
			// changed, instead of rewriting the whole wide row.
			DynamicUpdate();

	        // With the identity generator, the database assigns IEN on insert, so NHibernate must
	        // run the INSERT as soon as a new patient is saved to learn its id.
	        Id(x => x.Id).Column("IEN").GeneratedBy.Identity();

            // Saving or updating a patient cascades to PatientGarralin; deletes are not cascaded, so
            // removing a patient leaves that record to be handled separately.
            HasOne(x => x.PatientGarralin)
                .ForeignKey("NAME")
                .Cascade.SaveUpdate();

	        // These members are found by a string name, so renaming the property breaks the
	        // mapping when the session factory is built rather than at compile time.
	        Map(Reveal.Member<Patient>("FullName")) //Reveal is a way to get to a private field or property
	            .Column("Name")
	            .Not.Nullable();

	        // CacheDateTimeType, from the infrastructure extensions, does the conversion between
	        // the column value and the property.
	        Map(Reveal.Member<Patient>("DateOfDeath"))
	            .Column("DATE_OF_DEATH")
	            .CustomType(typeof (CacheDateTimeType));

	        Map(Reveal.Member<Patient>("FathersName"))
	            .Column("FATHERS_NAME");
	        Map(Reveal.Member<Patient>("MothersMaidenName"))
	            .Column("MOTHERS_MAIDEN_NAME");
	        Map(x => x.SocialSecurityNumber)
	            .Column("SOCIAL_SECURITY_NUMBER");

	        // This is a many-to-one link whose key is stored in WHO_ENTERED_PATIENT.
	        References(x => x.RegisteredBy)
	            .Column("WHO_ENTERED_PATIENT")
                .NotFound.Ignore(); // permits null foreign key reference

	        // Because the collection is inverse, each alias row writes its own VA_PATIENT key, so
	        // the child must point back at this patient. AllDeleteOrphan deletes a child row once
	        // it is removed from the bag.
	        HasMany(x => x.Aliases)
	            .KeyColumn("VA_PATIENT")
	            .Inverse()
                .Cascade.AllDeleteOrphan()
	            .LazyLoad()
	            .AsBag();

	        // This collection follows the same rules as Aliases: the child rows own the key, and
	        // removing one from the bag deletes it.
	        HasMany(x => x.EthnicityInformations)
				.KeyColumn("VA_PATIENT")
				.Inverse()
				.Cascade.AllDeleteOrphan()
				.LazyLoad()
				.AsBag();

			HasMany(x => x.RaceInformations)
				.KeyColumn("VA_PATIENT")
				.Inverse()
				.Cascade.AllDeleteOrphan()
				.LazyLoad()
				.AsBag();

            // The component's columns live in VA_PATIENT itself. NHibernate loads a component as
            // null when every one of its columns is null.
            Component(x => x.Demographics, d =>
            {
                d.Map(x => x.DateOfBirth)
                    .Column("DATE_OF_BIRTH")
                    .CustomType(typeof (CacheDateType));
                d.Map(x => x.BirthCity)
                    .Column("PLACE_OF_BIRTH_CITY");
                // Fetch.Select loads each lookup with its own SELECT instead of a join.
                // NotFound.Ignore yields null when the code points at no row.
                d.References(x => x.BirthState)
                    .Column("PLACE_OF_BIRTH_STATE")
                    .NotFound.Ignore()
                    .Fetch.Select();
                d.References(x => x.Sex)
                    .Column("SEX")
                    .NotFound.Ignore()
                    .Fetch.Select();
                d.References(x => x.MaritalStatus)
                    .Column("MARITAL_STATUS")
                    .NotFound.Ignore()
                    .Fetch.Select();
                d.References(x => x.Religion)
                    .Column("RELIGIOUS_PREFERENCE")
                    .NotFound.Ignore()
                    .Fetch.Select();
            });

	        Component(x => x.Address, ad =>
	        {
	            // NullStringType, from the infrastructure extensions, governs how these address
	            // strings are read and written.
	            ad.Map(x => x.StreetLine1)
	                .Column("STREET_ADDRESS_LINE_1")
	                .CustomType(typeof (NullStringType));
	            ad.Map(x => x.StreetLine2)
	                .Column("STREET_ADDRESS_LINE_2")
	                .CustomType(typeof (NullStringType))
					.Nullable();
	            ad.Map(x => x.StreetLine3)
	                .Column("STREET_ADDRESS_LINE_3")
	                .CustomType(typeof (NullStringType))
					.Nullable();
	            ad.Map(x => x.City)
	                .Column("CITY")
	                .CustomType(typeof (NullStringType))
					.Nullable();
	            ad.References(x => x.State)
	                .Column("STATE")
	                .NotFound.Ignore()
	                .Fetch.Select();
	            ad.Map(x => x.ZipCode)
	                .Column("ZIP4")
	                .CustomType(typeof (NullStringType))
					.Nullable();
	            ad.Map(x => x.ResidencePhone)
	                .CustomType(typeof (NullStringType))
					.Column("PHONE_NUMBER_RESIDENCE")
					.Nullable();
	            ad.Map(x => x.WorkPhone)
	                .CustomType(typeof (NullStringType))
					.Column("PHONE_NUMBER_WORK")
					.Nullable();
	        });

	        // The emergency contact and next of kin reuse the same address shape, but with E- and
	        // K-prefixed columns, so all three addresses fit in one row; any new column name must
	        // not collide.
	        Component(x => x.EmergencyContact, ec =>
	        {
				ec.Map(x => x.Name)
					.Column("ENAME")
					.Nullable();
				
				ec.Component(x => x.Address, ad =>
				{
					ad.Map(x => x.StreetLine1)
						.Column("ESTREET_ADDRESS_LINE_1")
						.CustomType(typeof(NullStringType));
					ad.Map(x => x.StreetLine2)
						.Column("ESTREET_ADDRESS_LINE_2")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.StreetLine3)
						.Column("ESTREET_ADDRESS_LINE_3")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.City)
						.Column("ECITY")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.References(x => x.State)
						.Column("ESTATE")
						.NotFound.Ignore()
						.Fetch.Select();
					ad.Map(x => x.ZipCode)
						.Column("EZIP_CODE")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.WorkPhone)
						.Column("EWORK_PHONE_NUMBER")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.PhoneNumber)
						.Column("EPHONE_NUMBER")
						.CustomType(typeof(NullStringType))
						.Nullable();
				});
			});

	        // The next-of-kin columns carry a K prefix and mirror the emergency-contact mapping
	        // field for field.
	        Component(x => x.NextOfKin, ec =>
	        {
				ec.Map(x => x.Name)
					.Column("KNAME_OF_PRIMARY_NOK")
					.Nullable();

				ec.Component(x => x.Address, ad =>
				{
					ad.Map(x => x.StreetLine1)
						.Column("KSTREET_ADDRESS_LINE_1")
						.CustomType(typeof(NullStringType));
					ad.Map(x => x.StreetLine2)
						.Column("KSTREET_ADDRESS_LINE_2")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.StreetLine3)
						.Column("KSTREET_ADDRESS_LINE_3")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.City)
						.Column("KCITY")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.References(x => x.State)
						.Column("KSTATE")
						.NotFound.Ignore()
						.Fetch.Select();
					ad.Map(x => x.ZipCode)
						.Column("KZIP_CODE")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.WorkPhone)
						.Column("KWORK_PHONE_NUMBER")
						.CustomType(typeof(NullStringType))
						.Nullable();
					ad.Map(x => x.PhoneNumber)
						.Column("KPHONE_NUMBER")
						.CustomType(typeof(NullStringType))
						.Nullable();
				});
			});

	        Component(x => x.Veteran, vt =>
	        {
	            // NHibernate's YesNoType stores a bool as the character 'Y' or 'N'.
	            vt.Map(x => x.IsVeteran)
	                .Column("VETERAN_YN")
	                .CustomType(typeof (YesNoType));
	            vt.Map(x => x.ClaimNumber)
	                .Column("CLAIM_NUMBER");
	            vt.Map(x => x.ServiceConnected)
	                .Column("SERVICE_CONNECTED")
	                .CustomType(typeof (YesNoType));
	            // Service dates use CacheDateType, the same date conversion as DateOfBirth.
	            vt.Map(x => x.ServiceEntryDate)
	                .Column("SERVICE_ENTRY_DATE_LAST")
	                .CustomType(typeof (CacheDateType));
	            vt.Map(x => x.ServiceSeparationDate)
	                .Column("SERVICE_SEPARATION_DATE_LAST")
	                .CustomType(typeof (CacheDateType));
	            // As with the other lookups, an unmatched code loads as null rather than throwing.
	            vt.References(x => x.VietnamServiceIndicated)
	                .Column("VIETNAM_SERVICE_INDICATED")
					.Fetch.Select()
                    .NotFound.Ignore();
                vt.References(x => x.ServiceBranch)
                    .Column("SERVICE_BRANCH_LAST")
                    .Fetch.Select()
                    .NotFound.Ignore();
	        });

		}        
	}
}
