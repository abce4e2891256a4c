/*
 * Maps ClinicParameters onto HOSPITAL_LOCATION keyed by IEN. Three setup fields come from the
 * joined CLINIC_SETUP_PARAMETERS table, so one entity spans both tables. Flags go through Y/N and
 * zero/one types, and dates go through CacheDateType. Providers is a lazily loaded child
 * collection.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate;
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.Scheduling.Models;
    using NHibernate.Type;
    using System.Data.SqlTypes;

    public class ClinicParametersOverride : IAutoMappingOverride<ClinicParameters>
    {
        public void Override(AutoMapping<ClinicParameters> mapping)
        {
            mapping.Table("HOSPITAL_LOCATION");

            mapping.Id(x => x.ID).Column("IEN");

            // NotFound.Ignore gives a null StopCode when STOP_CODE_NUMBER has no matching row,
            // instead of an exception during the load.
            mapping.References(x => x.StopCode).Column("STOP_CODE_NUMBER")
                .NotFound.Ignore();

            mapping.Map(x => x.LengthOfAppointment).Column("LENGTH_OF_APPT");
            mapping.Map(x => x.HourClinicDisplayBegins).Column("HOUR_CLINIC_DISPLAY_BEGINS");
            // DisplayIncrementsPerHour is mapped as an entity reference rather than a plain value,
            // and it is likewise null when its row is missing.
            mapping.References(x => x.DisplayIncrementsPerHour).Column("DISPLAY_INCREMENTS_PER_HOUR")
                .NotFound.Ignore();
            mapping.Map(x => x.MaxOverbooksPerDay).Column("OVERBOOKSDAY_MAXIMUM");
            mapping.Map(x => x.AllowableConsecutiveNoShows).Column("ALLOWABLE_CONSECUTIVE_NOSHOWS");
            mapping.Map(x => x.MaxDaysForFutureBooking).Column("MAX__DAYS_FOR_FUTURE_BOOKING");
            mapping.Map(x => x.VariableAppointmentLength).Column("VARIABLE_APPNTMENT_LENGTH")
                .CustomType(typeof(VariableLengthYesNoType));
            // NHibernate's YesNoType stores true as 'Y' and false as 'N'.
            mapping.Map(x => x.ScheduleOnHolidays).Column("SCHEDULE_ON_HOLIDAYS")
                .CustomType(typeof (YesNoType));

            // Provider rows are matched on their HOSPITAL_LOCATION column and loaded by a separate
            // select on first access into the backing field providers.
            mapping.HasMany(x => x.Providers)
                .KeyColumn("HOSPITAL_LOCATION")
                .Access.CamelCaseField()
                .Fetch.Select()
                .LazyLoad();

            mapping.Map(x => x.InactivateDate).Column("INACTIVATE_DATE")
                .CustomType(typeof(CacheDateType));
            mapping.Map(x => x.ReactivateDate).Column("REACTIVATE_DATE")
                .CustomType(typeof(CacheDateType));

            mapping.IgnoreProperty(x => x.Active);
            // CLINIC_NAME in CLINIC_SETUP_PARAMETERS holds this clinic's IEN, and saving a
            // ClinicParameters writes the joined fields to that second table.
            mapping.Join("CLINIC_SETUP_PARAMETERS", y =>
            {
                y.KeyColumn("CLINIC_NAME");
                y.Map(x => x.WaitingPeriodForNoShows).Column("WAITING_PERIOD_FOR_NOSHOWS");
                y.Map(x => x.MultipleClinicCodesUsed).Column("MULTIPLE_CLINIC_CODES_USED")
                    .CustomType(typeof(ZeroOneType));
                y.Map(x => x.VisitProviderRequired).Column("VISIT_PROVIDER_REQUIRED")
                    .CustomType(typeof(ZeroOneType));
            });
        }
    }
}
