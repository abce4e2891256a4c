/*
 * Maps ClinicConfigurationParameters onto the HOSPITAL_LOCATION table and merges in one row of
 * CLINIC_SETUP_PARAMETERS, so a single entity spans both tables. Plain columns are renamed, and
 * flag columns go through ZeroOneType, YesNoType or VariableLengthYesNoType according to how each
 * column stores its flag. Lookups are many-to-one references that tolerate missing targets.
 * Providers form a lazily loaded child collection keyed back to the location.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Models;
using NHibernate.Type;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ClinicConfigurationParametersOverride :
        IAutoMappingOverride<ClinicConfigurationParameters>
    {
        public void Override(AutoMapping<ClinicConfigurationParameters> mapping)
        {
            mapping.Table("HOSPITAL_LOCATION");
            // IEN is the key that the Providers collection and the joined setup table both point
            // back to, so changing it affects both.
            mapping.Id(x => x.ID).Column("IEN");

            mapping.Map(x => x.Name).Column("NAME");
            mapping.Map(x => x.Abbreviation).Column("ABBREVIATION");
            mapping.Map(x => x.PhysicalLocation).Column("PHYSICAL_LOCATION");
            mapping.Map(x => x.Telephone).Column("TELEPHONE");
            // Flags in this class are not stored the same way: some columns use YesNoType and
            // others ZeroOneType, so each property must keep the type that matches its column.
            mapping.Map(x => x.ProhibitAccessToClinic).Column("PROHIBIT_ACCESS_TO_CLINIC").CustomType<YesNoType>();
            mapping.Map(x => x.NonCountClinic).Column("NONCOUNT_CLINIC_Y_OR_N").CustomType<YesNoType>();
            mapping.Map(x => x.IncludeOnFileRoomLists).Column("INCLUDE_ON_FILE_ROOM_LISTS").CustomType<ZeroOneType>();
            mapping.Map(x => x.ClinicMeetsAtThisFacility).Column("CLINIC_MEETS_AT_THIS_FACILITY").CustomType<YesNoType>();
            mapping.Map(x => x.InactivateDate).Column("INACTIVATE_DATE");
            mapping.Map(x => x.ReactivateDate).Column("REACTIVATE_DATE");
            // NotFound.Ignore makes NHibernate set the reference to null when the referenced row
            // is missing, instead of throwing while loading the clinic; every reference in this
            // mapping does this.
            mapping.References(x => x.CreditStopCode).Column("CREDIT_STOP_CODE").NotFound.Ignore();
            mapping.References(x => x.PrincipalClinic).Column("PRINCIPAL_CLINIC").NotFound.Ignore();
            mapping.References(x => x.TreatingSpecialty).Column("TREATING_SPECIALTY").NotFound.Ignore();
            mapping.References(x => x.Division).Column("DIVISION").NotFound.Ignore().NotFound.Ignore();
            mapping.References(x => x.Institution).Column("INSTITUTION").NotFound.Ignore();
            mapping.References(x => x.StopCode).Column("STOP_CODE_NUMBER").NotFound.Ignore();
            mapping.Map(x => x.NoShowLetter).Column("NO_SHOW_LETTER");
            mapping.Map(x => x.PreAppointmentLetter).Column("PREAPPOINTMENT_LETTER");
            mapping.Map(x => x.ClinicCancellationLetter).Column("CLINIC_CANCELLATION_LETTER");
            mapping.Map(x => x.AppointmentCancellationLetter).Column("APPT__CANCELLATION_LETTER");
            mapping.References(x => x.Service).Column("SERVICE").NotFound.Ignore();
            mapping.Map(x => x.LengthOfAppointment).Column("LENGTH_OF_APPT");
            mapping.Map(x => x.HourClinicDisplayBegins).Column("HOUR_CLINIC_DISPLAY_BEGINS");
            mapping.References(x => x.DisplayIncrementsPerHour).Column("DISPLAY_INCREMENTS_PER_HOUR").NotFound.Ignore();
            mapping.Map(x => x.MaxOverbooksPerDay).Column("OVERBOOKSDAY_MAXIMUM");
            mapping.Map(x => x.AllowableConsecutiveNoShows).Column("ALLOWABLE_CONSECUTIVE_NOSHOWS");
            mapping.Map(x => x.MaxDaysForFutureBooking).Column("MAX__DAYS_FOR_FUTURE_BOOKING");
            // This column has its own user type, unlike the other flag columns, so it cannot be
            // switched to YesNoType without checking what the column holds.
            mapping.Map(x => x.VariableAppointmentLength).Column("VARIABLE_APPNTMENT_LENGTH").CustomType<VariableLengthYesNoType>();
            mapping.Map(x => x.AskForCheckInCheckOutTime).Column("ASK_FOR_CHECK_INOUT_TIME").CustomType<ZeroOneType>();
            mapping.Map(x => x.ScheduleOnHolidays).Column("SCHEDULE_ON_HOLIDAYS").CustomType<YesNoType>();
            mapping.Map(x => x.RequiredXrayFilms).Column("REQUIRE_XRAY_FILMS").CustomType<YesNoType>();
            mapping.Map(x => x.CollateralVisits).Column("COLLATERAL_VISITS_Y_OR_N").CustomType<YesNoType>();

            // Fetch.Select loads providers with a separate query on first access, not with a join
            // in the clinic query; HOSPITAL_LOCATION on the provider rows holds this clinic's IEN.
            mapping.HasMany(x => x.Providers).KeyColumn("HOSPITAL_LOCATION").Fetch.Select().Access.CamelCaseField().LazyLoad();

            // Join maps properties from a second table into the same entity, one row per clinic;
            // loading and saving the clinic also touch CLINIC_SETUP_PARAMETERS.
            mapping.Join("CLINIC_SETUP_PARAMETERS", y =>
            {
                // CLINIC_NAME in the setup table holds the clinic's IEN, not its name, because the
                // join key always matches the primary key.
                y.KeyColumn("CLINIC_NAME");
                y.Map(x => x.PrintHealthSummary).Column("PRINT_HEALTH_SUMMARY").CustomType<ZeroOneType>();
                y.Map(x => x.PrintAddressInsuranceUpdate).Column("PRINT_ADDRESSINSURANCE_UPDATE").CustomType<ZeroOneType>();
                y.Map(x => x.CreateVisitAtCheckin).Column("CREATE_VISIT_AT_CHECKIN").CustomType<ZeroOneType>();
                y.Map(x => x.MultipleClinicCodesUsed).Column("MULTIPLE_CLINIC_CODES_USED").CustomType<ZeroOneType>();
                y.Map(x => x.VisitProviderRequired).Column("VISIT_PROVIDER_REQUIRED").CustomType<ZeroOneType>();
                y.Map(x => x.OtherInfoOnCheckin).Column("OTHER_INFO_ON_CHECKIN").CustomType<ZeroOneType>();
                y.Map(x => x.WaitingPeriodForNoShows).Column("WAITING_PERIOD_FOR_NOSHOWS");
                y.Map(x => x.PyxisLocation).Column("PYXIS_LOCATION");
                // References inside the join also ignore missing targets, so a setup row with a
                // dangling lookup still loads.
                y.References(x => x.HospitalServiceSection).Column("HOSPITAL_SERVICESECTION").NotFound.Ignore();
                y.References(x => x.PrintRxProfiles).Column("PRINT_RX_PROFILES").NotFound.Ignore();
                y.References(x => x.ClinicServiceCategory).Column("VISIT_SERVICE_CATEGORY").NotFound.Ignore();
            });
        }
    }
}
