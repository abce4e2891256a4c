/*
 * Maps the Clinic entity onto the HOSPITAL_LOCATION table through a Fluent NHibernate class map,
 * with every column, reference and collection declared in the constructor. Configuration settings
 * form a component stored in the same row. Lookup references load by separate selects and tolerate
 * missing targets. The child collections are owned and cascaded from the clinic.
 */
using FluentNHibernate;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Models;
using NHibernate.Type;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class ClinicMap : ClassMap<Clinic>
    {
        public ClinicMap()
        {
            Table("HOSPITAL_LOCATION");
            // With dynamic update, an UPDATE writes only the changed columns, so changing one
            // setting leaves the rest of the row as it is.
            DynamicUpdate();
            // The database assigns IEN on insert, so a new clinic has no usable Id until the
            // session flushes it.
            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.Name).Column("NAME");
            Map(x => x.Abbreviation).Column("ABBREVIATION");
            Map(x => x.Type).Column("TYPE");
            Map(x => x.Telephone).Column("TELEPHONE");
            // NotFound.Ignore loads a TYPE_EXTENSION that matches no row as null instead of
            // throwing.
            References(x => x.TypeExtension).Column("TYPE_EXTENSION").Fetch.Select().NotFound.Ignore();

            // Because the collection is inverse, each time slot's own mapping writes
            // HOSPITAL_LOCATION. Taking a slot out of the bag deletes its row at flush.
            HasMany(x => x.TimeSlots).KeyColumn("HOSPITAL_LOCATION").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();

            // The component adds no table or key: all its columns belong to HOSPITAL_LOCATION.
            Component(x => x.ClinicConfiguration, rc =>
            {
                // The custom type on each flag column converts between the stored value and the
                // property. Changing a type changes how existing rows are read.
                rc.Map(x => x.ClinicMeetsAtThisFacility).Column("CLINIC_MEETS_AT_THIS_FACILITY").CustomType<YesNoType>();
                rc.Map(x => x.NonCountClinic).Column("NONCOUNT_CLINIC_Y_OR_N").CustomType<YesNoType>();
                rc.Map(x => x.IncludeOnFileRoomLists).Column("INCLUDE_ON_FILE_ROOM_LISTS").CustomType<ZeroOneType>();
                rc.Map(x => x.AskForCheckInOutTime).Column("ASK_FOR_CHECK_INOUT_TIME").CustomType<ZeroOneType>();
                rc.Map(x => x.ScheduleOnHolidays).Column("SCHEDULE_ON_HOLIDAYS").CustomType<YesNoType>();
                rc.Map(x => x.RequireXrayFilms).Column("REQUIRE_XRAY_FILMS").CustomType<YesNoType>();
                rc.Map(x => x.CollateralVisits).Column("COLLATERAL_VISITS_Y_OR_N").CustomType<YesNoType>();
                rc.Map(x => x.VariableApptLength).Column("VARIABLE_APPNTMENT_LENGTH").CustomType<VariableLengthYesNoType>();
                rc.Map(x => x.HourClinicDisplayBegins).Column("HOUR_CLINIC_DISPLAY_BEGINS");
                rc.Map(x => x.AppointmentLength).Column("LENGTH_OF_APPT");
                rc.Map(x => x.OverBooksPerDayMaximum).Column("OVERBOOKSDAY_MAXIMUM");
                rc.Map(x => x.MaxNumDaysForFutureBooking).Column("MAX__DAYS_FOR_FUTURE_BOOKING");
                rc.Map(x => x.AllowableConsecutiveNoshows).Column("ALLOWABLE_CONSECUTIVE_NOSHOWS");
                rc.Map(x => x.PhysicalLocation).Column("PHYSICAL_LOCATION").CustomType<NullStringType>();
                rc.Map(x => x.ProhibitAccessToClinic).Column("PROHIBIT_ACCESS_TO_CLINIC").CustomType<YesNullType>();

                // Both dates use the same custom date type, so they must share one stored format.
                rc.Map(x => x.InactivateDate).Column("INACTIVATE_DATE").CustomType<CacheDateType>();
                rc.Map(x => x.ReactivateDate).Column("REACTIVATE_DATE").CustomType<CacheDateType>();

                rc.References(x => x.CreditStopCode).Column("CREDIT_STOP_CODE").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.TreatingSpecialty).Column("TREATING_SPECIALTY").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.Division).Column("DIVISION").NotFound.Ignore().Fetch.Select().NotFound.Ignore();
                rc.References(x => x.Institution).Column("INSTITUTION").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.Service).Column("SERVICE").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.DisplayIncrementsPerHour).Column("DISPLAY_INCREMENTS_PER_HOUR").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.PrincipalClinic).Column("PRINCIPAL_CLINIC").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.ClinicCode).Column("STOP_CODE_NUMBER").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.PreAppointmentLetter).Column("PREAPPOINTMENT_LETTER").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.ClinicCancellationLetter).Column("CLINIC_CANCELLATION_LETTER").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.ApptCancellationLetter).Column("APPT__CANCELLATION_LETTER").Fetch.Select().NotFound.Ignore();
                rc.References(x => x.NoShowLetter).Column("NO_SHOW_LETTER").Fetch.Select().NotFound.Ignore();

                // Providers and privileged users follow the same inverse, orphan-deleting pattern
                // as time slots, keyed by HOSPITAL_LOCATION.
                rc.HasMany(x => x.Providers).KeyColumn("HOSPITAL_LOCATION").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
                rc.HasMany(x => x.PrivilegedUsers).KeyColumn("HOSPITAL_LOCATION").Inverse().Cascade.AllDeleteOrphan().LazyLoad().AsBag();
            });

            // The resource is matched through its Clinic property, not by shared primary key.
            // Saving the clinic also saves or updates it, but deleting the clinic does not delete
            // it.
            HasOne(x => x.Resource).PropertyRef(r => r.Clinic).Cascade.SaveUpdate().LazyLoad();
            // The clinic parameter loads lazily and is saved along with the clinic, but is not
            // deleted with it.
            HasOne(x => x.ClinicParameter).ForeignKey("CLINIC_NAME").Cascade.SaveUpdate().LazyLoad();
        }
    }
}
