/*
 * Patient aggregate root that owns an appointment list and applies booking, no-show, cancellation,
 * undo and checkout changes to that patient's appointments. The obsolete ScheduleAppointment adds
 * to Appointments. Every other method instead fetches the appointment through
 * IAppointmentQueryService by this patient's Id and the appointment date-time, then edits the
 * returned entity in place. When that lookup finds nothing, each method raises AppointmentNotFound
 * through DomainEvents and returns null or nothing, so callers must cope with both. The undo
 * methods reset the fields that the matching mark or cancel method sets, and RealAppointment
 * switches between 0 and 1.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class PatientEntity : AggregateRoot<long>
    {
        /// <summary>
        /// Starts Appointments empty, so ScheduleAppointment's null guard only trips if the list is
        /// later replaced with null.
        /// </summary>
        public PatientEntity()
        {
            Appointments = new List<PatientAppointmentEntity>();
        }

        public virtual DateTime? DateOfDeath { get; set; }

        public virtual IList<PatientAppointmentEntity> Appointments { get; set; }

        /// <summary>
        /// Books only when the patient has no date of death and appointmentAvailability reports no
        /// conflicting appointment for the slot. A deceased patient raises PatientIsDeceased and a
        /// conflict raises PatientHasConflictingAppointments; nothing is added in either case.
        /// </summary>
        [Obsolete]
        public virtual void ScheduleAppointment(DateTime timeSlot, Clinic clinic, PurposeOfVisit purposeOfVisit,
            DateTime? aptDateDesired, IAppointmentAvailability appointmentAvailability, int lengthOfAppointment,
            bool overbook, string otherInfo, Person dataEntryClerk)
        {
            // Returns silently, with no event, if the list has been set to null.
            if (Appointments == null)
                return;
         
            if (DateOfDeath != null)
            {
                DomainEvents.Raise(new PatientIsDeceased());
            }
            else
            {
                if (!appointmentAvailability.ConflictingPatientAppointments(timeSlot, this.Id.ToString()))
                {
                    // timeSlot fills both IEN and AppointmentDateTime. The desired date is cut to
                    // midnight of its day, so a 14:30 value becomes 00:00 that day. The made date
                    // is today with no time part, and RealAppointment starts at 1.
                    var patientAppointment = new PatientAppointmentEntity
                    {
                        IEN = timeSlot,
                        AppointmentDateTime = timeSlot,
                        Clinic = clinic,
                        Patient = this,
                        NextAvailableAppointmentIndicator = appointmentAvailability.DefaultNextAvaApptIndicator(),
                        DesiredDateOfAppointment = aptDateDesired == null ? (DateTime?)null : aptDateDesired.Value.Date,
                        PurposeOfVisit = purposeOfVisit,
                        DataEntryClerk = dataEntryClerk,
                        DateAppointmentMade = DateTime.Today,
                        RealAppointment = 1
                    };
                    Appointments.Add(patientAppointment);
                }
                else
                {
                    DomainEvents.Raise(new PatientHasConflictingAppointments());
                }
            }
        }

        public virtual PatientAppointmentEntity MarkAppointmentAsNoShow(IAppointmentQueryService queryService, DateTime appointmentDateTime,
            PatientAppointmentStatus status, Person user, string cancellationRemarks)
        {
            // Edits the entity the query service returns, not an item looked up in Appointments.
            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                // Sets RealAppointment to 0 and stamps the user and local time; CancellationReason
                // and AppointmentCancelled are left as they were.
                patientAppointment.RealAppointment = 0;
                patientAppointment.Status = status;
                patientAppointment.NoShowCancelledBy = user;
                patientAppointment.NoShowCancelDateTime = DateTime.Now;
                // Empty-string remarks are stored as null, so stored remarks are either null or
                // non-empty.
                if (string.IsNullOrEmpty(cancellationRemarks))
                {
                    patientAppointment.CancellationRemarks = null;
                }
                else
                {
                    patientAppointment.CancellationRemarks = cancellationRemarks;
                }
                return patientAppointment;
            }
            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Reverses MarkAppointmentAsNoShow: RealAppointment goes back to 1, and status, user, time
        /// and remarks are cleared. CancellationReason and AppointmentCancelled are not touched.
        /// </summary>
        public virtual PatientAppointmentEntity UndoMarkAppointmentAsNoShow(IAppointmentQueryService queryService, DateTime appointmentDateTime)
        {
            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                patientAppointment.RealAppointment = 1;
                patientAppointment.Status = null;
                patientAppointment.NoShowCancelledBy = null;
                patientAppointment.NoShowCancelDateTime = null;
                patientAppointment.CancellationRemarks = null;
                return patientAppointment;
            }
            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        public virtual PatientAppointmentEntity CancelAppointment(IAppointmentQueryService queryService, Clinic clinic, DateTime appointmentDateTime,
            PatientAppointmentStatus status, CancellationReasons reason, string cancellationRemarks, Person user)
        {
            // A null clinic returns null before any lookup and raises no event, unlike a missing
            // appointment.
            if (clinic == null)
            {
                return null;
            }

            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                patientAppointment.RealAppointment = 0;
                patientAppointment.Status = status;
                patientAppointment.NoShowCancelledBy = user;
                patientAppointment.NoShowCancelDateTime = DateTime.Now;
                patientAppointment.CancellationReason = reason;
                if (string.IsNullOrEmpty(cancellationRemarks))
                {
                    patientAppointment.CancellationRemarks = null;
                }
                else
                {
                    patientAppointment.CancellationRemarks = cancellationRemarks;
                }
                // The cancelling clinic is recorded here, and its Id goes into the
                // AppointmentCancelled event.
                patientAppointment.AppointmentCancelled = clinic;

                // Raised only when the appointment was found and only after every field has been
                // set.
                DomainEvents.Raise(new AppointmentCancelled { PatientId = this.Id.ToString(), AppointmentDateTime = appointmentDateTime, ClinicId = clinic.Id.ToString() });
                return patientAppointment;
            }
            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// A lighter cancel that sets RealAppointment 0, status, local time and cancelling clinic.
        /// NoShowCancelledBy, CancellationReason and remarks stay as they were, and no
        /// AppointmentCancelled event is raised.
        /// </summary>
        public virtual PatientAppointmentEntity CancelPatientAppointmentForFixAppointment(IAppointmentQueryService queryService, Clinic clinic, DateTime appointmentDateTime,
            PatientAppointmentStatus status)
        {
            if (clinic == null)
            {
                return null;
            }

            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                patientAppointment.RealAppointment = 0;
                patientAppointment.Status = status;
                patientAppointment.NoShowCancelDateTime = DateTime.Now;
                patientAppointment.AppointmentCancelled = clinic;
                return patientAppointment;
            }
            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Sets Status and clears CancellationRemarks; CancellationReason itself is not changed
        /// here.
        /// </summary>
        public virtual void UpdateAppointmentCancellationReason(IAppointmentQueryService queryService, DateTime appointmentDateTime,
            PatientAppointmentStatus status)
        {
            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                patientAppointment.Status = status;
                patientAppointment.CancellationRemarks = null;
            }
            else
            {
                DomainEvents.Raise(new AppointmentNotFound());
            }
        }

        /// <summary>
        /// Reverses CancelAppointment by resetting every field it set, with RealAppointment back to
        /// 1; no event is raised on success.
        /// </summary>
        public virtual PatientAppointmentEntity UndoCancelAppointment(IAppointmentQueryService queryService, DateTime appointmentDateTime)
        {
            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                patientAppointment.RealAppointment = 1;
                patientAppointment.Status = null;
                patientAppointment.NoShowCancelledBy = null;
                patientAppointment.NoShowCancelDateTime = null;
                patientAppointment.CancellationReason = null;
                patientAppointment.CancellationRemarks = null;
                patientAppointment.AppointmentCancelled = null;
                return patientAppointment;
            }
            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Completes checkout on the appointment's encounter. If the appointment exists but has no
        /// encounter, nothing changes and no event is raised.
        /// </summary>
        public virtual void UpdateOutpatientEncounter(IAppointmentQueryService queryService, DateTime appointmentDateTime,
            AppointmentStatus status, Person user)
        {
            var patientAppointment = queryService.GetPatientAppointmentEntity(this.Id, appointmentDateTime);
            if (patientAppointment != null)
            {
                if (patientAppointment.OutpatientEncounter != null)
                {
                    patientAppointment.OutpatientEncounter.CompleteCheckOut(status, user);
                }
            }
            else
            {
                DomainEvents.Raise(new AppointmentNotFound());
            }
        }
    }
}
