/*
 * Maps appointment rows to PatientAppointmentEntity, the many side of PatientEntity's Appointments
 * collection through VA_PATIENT. A generator builds the key from the appointment time and the
 * patient. Most references load by separate selects.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class PatientAppointmentEntityMap : ClassMap<PatientAppointmentEntity>
    {
        public PatientAppointmentEntityMap()
        {
            Table("Appointment_2C2_98");
            // Each UPDATE lists only the columns that changed, so the row's other columns are left
            // untouched.
            DynamicUpdate();
            // These strings must match the AppointmentDateTime and Patient property names, so a
            // rename needs them changed too.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeDateTimeGenerator>(y => y.AddParam("dateProperty", "AppointmentDateTime").AddParam("keyProperty", "Patient"));
            // PatientMap's collection is inverse, so this reference is what writes VA_PATIENT.
            References(x => x.Patient).Column("VA_PATIENT");
            // IEN is written on insert only, so later changes to it are never saved, even if
            // AppointmentDateTime changes.
            Map(x => x.IEN).Column("IEN").CustomType(typeof(CacheInternalDateTimeType)).Not.Update();
            Map(x => x.AppointmentDateTime).Column("APPOINTMENT_DATETIME").CustomType(typeof(CacheInternalDateTimeType));
            References(x => x.Clinic).Column("CLINIC");
            References(x => x.Status).Column("STATUS").Fetch.Select();
            Map(x => x.RealAppointment).Column("REAL_APPOINTMENT");
            References(x => x.PurposeOfVisit).Column("PURPOSE_OF_VISIT").Fetch.Select();
            References(x => x.NoShowCancelledBy).Column("NOSHOWCANCELLED_BY").Fetch.Select();
            Map(x => x.NoShowCancelDateTime).Column("NOSHOWCANCEL_DATETIME").CustomType(typeof(CacheDateTimeType));
            References(x => x.CancellationReason).Column("CANCELLATION_REASON").Fetch.Select();
            Map(x => x.CancellationRemarks).Column("CANCELLATION_REMARKS");
            References(x => x.AppointmentCancelled).Column("APPT__CANCELLED").Fetch.Select();
            // A missing clerk row leaves DataEntryClerk null instead of failing the load.
            References(x => x.DataEntryClerk).Column("DATA_ENTRY_CLERK").NotFound.Ignore().Fetch.Select();
            Map(x => x.DateAppointmentMade).Column("DATE_APPT__MADE").CustomType(typeof(CacheDateType));
            References(x => x.OutpatientEncounter).Column("OUTPATIENT_ENCOUNTER").Fetch.Select();
            References(x=>x.NextAvailableAppointmentIndicator).Column("NEXT_AVA__APPT__INDICATOR").Fetch.Select();
            Map(x => x.DesiredDateOfAppointment).Column("DESIRED_DATE_OF_APPOINTMENT").CustomType(typeof(CacheDateType));
            Map(x => x.FollowupVisit).Column("FOLLOWUP_VISIT").CustomType(typeof(ZeroOneType));
        }
    }
}
