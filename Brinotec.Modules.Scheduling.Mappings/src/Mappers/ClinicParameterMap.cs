/*
 * Maps clinic setup parameters onto CLINIC_SETUP_PARAMETERS as a row keyed by the same identifier
 * as its clinic. Flags pass through ZeroOneType, lookup columns become references, and the owner
 * and overbook-user collections are cascaded from here while their children hold the foreign key.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class ClinicParameterMap : ClassMap<ClinicParameter>
	{
		public ClinicParameterMap()
		{
			Table("CLINIC_SETUP_PARAMETERS");
			// The foreign generator copies the identifier from the referenced Clinic, so Clinic
			// must be set before this record is saved.
			Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Clinic");
			
			Map(x => x.PrintHealthSummary).Column("PRINT_HEALTH_SUMMARY").CustomType<ZeroOneType>();
			Map(x => x.PrintAddressInsuranceUpdate).Column("PRINT_ADDRESSINSURANCE_UPDATE").CustomType<ZeroOneType>();
			Map(x => x.CreateVisitAtCheckin).Column("CREATE_VISIT_AT_CHECKIN").CustomType<ZeroOneType>();				
			Map(x => x.MultipleClinicCodesUsed).Column("MULTIPLE_CLINIC_CODES_USED").CustomType<ZeroOneType>();
			Map(x => x.VisitProviderRequired).Column("VISIT_PROVIDER_REQUIRED").CustomType<ZeroOneType>();
			Map(x => x.OtherInfoOnCheckin).Column("OTHER_INFO_ON_CHECKIN").CustomType<ZeroOneType>();
			Map(x => x.WaitingPeriodForNoShows).Column("WAITING_PERIOD_FOR_NOSHOWS");
			Map(x => x.PyxisLocation).Column("PYXIS_LOCATION");

			References(x => x.Clinic).Column("CLINIC_NAME");
			// Select fetch loads each lookup with its own query, and NotFound.Ignore turns a key
			// with no matching row into null rather than an error.
			References(x => x.HospitalServiceSection).Column("HOSPITAL_SERVICESECTION").Fetch.Select().NotFound.Ignore();
			References(x => x.PrintRxProfiles).Column("PRINT_RX_PROFILES").Fetch.Select().NotFound.Ignore();
			References(x => x.ClinicServiceCategory).Column("VISIT_SERVICE_CATEGORY").Fetch.Select().NotFound.Ignore();
			HasMany(x => x.Owners).KeyColumn("CLINIC_SETUP_PARAMETERS").Inverse().Cascade.AllDeleteOrphan().AsBag().LazyLoad();
			HasMany(x => x.OverbookUsers).KeyColumn("CLINIC_SETUP_PARAMETERS").Inverse().Cascade.AllDeleteOrphan().AsBag().LazyLoad();
		}
	}
}
