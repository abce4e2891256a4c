/*
 * Maps the per-patient record of an appointment, a child row of an appointment slot. Parent points
 * to the slot through APPOINTMENT_44C44_001. The slot mapping uses that same column as the key of
 * its Appointments collection, so both mappings must keep the same name. User references tolerate
 * missing rows, and the date-time and flag columns go through custom types.
 */
using FluentNHibernate.Mapping;
using FluentNHibernate.MappingModel.Collections;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class ResourceAppointmentEntityMap : ClassMap<ResourceAppointmentEntity>
    {
        public ResourceAppointmentEntityMap()
        {
            Table("PATIENT_44_001C44_003");
            // Updates write only the changed columns, but inserts send every mapped column because
            // DynamicInsert is not set.
            DynamicUpdate();

            // Ids use the same CompositeIncrementGenerator as waiting-list entries, here keyed on
            // the Parent slot rather than on a waiting list.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof (CompositeIncrementGenerator),
                                                             y =>
                                                                 {
                                                                     y.AddParam("maxColumn", "IEN");
                                                                     y.AddParam("keyProperty", "Parent");
                                                                 });

            References(x => x.Parent).Column("APPOINTMENT_44C44_001");
            References(x => x.Patient).Column("PATIENT");
            Map(x => x.LengthOfAppointment).Column("LENGTH_OF_APPT");
            Map(x => x.Other).Column("OTHER").CustomType(typeof (NullStringType));
            // NotFound.Ignore yields null instead of an exception when the referenced user row is
            // absent, and Fetch.Select loads that user with a separate query.
            References(x => x.DataEntryClerk).Column("DATA_ENTRY_CLERK").NotFound.Ignore().Fetch.Select();
            Map(x => x.DateAppointmentMade).Column("DATE_APPOINTMENT_MADE").CustomType(typeof (CacheDateType));
            Map(x => x.CheckedIn).Column("CHECKEDIN").CustomType(typeof (CacheDateTimeType));
            Map(x => x.CheckedOut).Column("CHECKED_OUT").CustomType(typeof (CacheDateTimeType));
            References(x => x.CheckInUser).Column("CHECK_IN_USER").NotFound.Ignore().Fetch.Select();
            References(x => x.CheckOutUser).Column("CHECK_OUT_USER").NotFound.Ignore().Fetch.Select();
            Map(x => x.CheckInEntered).Column("CHECK_IN_ENTERED").CustomType(typeof (CacheDateTimeType));
            Map(x => x.CheckOutEntered).Column("CHECK_OUT_ENTERED").CustomType(typeof (CacheDateTimeType));
            Map(x => x.Overbook).Column("OVERBOOK").CustomType(typeof (OverbookNullStringType));
            Map(x=>x.AppointmentCancelled).Column("APPOINTMENT_CANCELLED").CustomType(typeof(CancelledNullStringType));
        }
    }
}
