/*
 * Keeps a clinic's identity, its scheduling resource, its parameters and configuration, and the
 * time slots that hold its appointments. The appointment methods all work the same way. Each one
 * looks the appointment up through IAppointmentQueryService by patient id, this clinic's Id and
 * the date-time, changes the returned entity in place and returns it. If no appointment is found,
 * it raises AppointmentNotFound and returns null. Removal works differently: it finds the
 * appointment's parent slot in TimeSlots and takes the appointment out of that slot's
 * Appointments. The user-maintenance methods copy user rights between Resource.ResourceUsers and
 * the ClinicParameter and ClinicConfiguration lists, one direction per method. CreateClinic sets
 * up Resource and ClinicParameter, which several methods dereference directly.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class Clinic : AggregateRoot<long>
    {
        public Clinic()
        {
            // Starts TimeSlots empty, so the slot lookups in RemoveAppointment and
            // GetAppointmentTimeSlot find nothing rather than hitting null on a fresh instance.
            this.TimeSlots = new List<ResourceAppointmentSlotEntity>();
        }

        /// <summary>
        /// The scheduling resource built by CreateResource, which points back at this clinic. The
        /// sync and user methods read its ResourceUsers and TimeScale.
        /// </summary>
        public virtual Resource Resource { get; set; }
        //--------------------------------------------------------//
        public virtual ClinicParameter ClinicParameter { get; set; }
        //--------------------------------------------------------//
        public virtual ClinicConfiguration ClinicConfiguration { get; set; }
        //--------------------------------------------------------//
        public virtual Institution Institution { get; set; }
        //--------------------------------------------------------//
        public virtual string Type { get; set; }
        //--------------------------------------------------------//
        public virtual LocationType TypeExtension { get; set; }
        //--------------------------------------------------------//
        public virtual string Telephone { get; set; }
        //--------------------------------------------------------//
        public virtual string Name { get; set; }
        //--------------------------------------------------------//
        public virtual string Abbreviation { get; set; }
        //--------------------------------------------------------//
        public virtual MedicalCenterDivision Division { get; set; }
        //--------------------------------------------------------//
        public virtual IList<ResourceAppointmentSlotEntity> TimeSlots { get; set; }
        //--------------------------------------------------------//


        /// <summary>
        /// Changes the appointment overbook status.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patient">patient.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        /// <param name="overbook">overbook requested or not</param>
        public virtual ResourceAppointmentEntity ChangeAppointmentOverbookStatus(IAppointmentQueryService queryService, PatientEntity patient,
            DateTime appointmentDateTime, bool overbook)
        {
            // All three keys must match. patient.Id is read before any check, so a null patient
            // throws here, unlike CancellAppointment.
            var appointment =queryService.GetResourceAppointmentEntity(patient.Id, Id, appointmentDateTime);

            if (appointment != null)
            {
                // Only the flag changes and nothing is saved here; the change reaches the caller
                // through the returned entity.
                appointment.Overbook = overbook;

                return appointment;
            }

            // A miss gives the caller two signals: the AppointmentNotFound event and the null
            // return.
            DomainEvents.Raise(new AppointmentNotFound());

            return null;
        }

        /// <summary>
        /// Changes the appointment other info.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        /// <param name="patient">Patient.</param>
        /// <param name="otherInfo">Other info.</param>
        public virtual ResourceAppointmentEntity ChangeAppointmentOtherInfo(IAppointmentQueryService queryService,
            DateTime appointmentDateTime, PatientEntity patient, string otherInfo)
        {
            var appointment = queryService.GetResourceAppointmentEntity(patient.Id, Id, appointmentDateTime);

            if (appointment != null)
            {
                // An empty or null otherInfo is stored as null, so this method can clear the
                // field. Check-in and check-out instead leave Other untouched when given an empty
                // value.
                appointment.Other = string.IsNullOrEmpty(otherInfo) ? null : otherInfo;

                return appointment;
            }

            DomainEvents.Raise(new AppointmentNotFound());

            return null;
        }

        /// <summary>
        /// Changes the length of appointment.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        /// <param name="patient">Patient.</param>
        /// <param name="lengthOfAppointment">Length of appointment.</param>
        public virtual ResourceAppointmentEntity ChangeLengthOfAppointment(IAppointmentQueryService queryService,
            DateTime appointmentDateTime, PatientEntity patient, int lengthOfAppointment)
        {
            var appointment = queryService.GetResourceAppointmentEntity(patient.Id, Id, appointmentDateTime);

            if (appointment != null)
            {
                // There is no range check, so any int, including zero or a negative value, is
                // stored as given.
                appointment.LengthOfAppointment = lengthOfAppointment;
                return appointment;
            }

            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Checks in the appointment.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <param name="queryService">Query Service</param>
        /// <param name="patient">Patient.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        /// <param name="checkinTime">Checkin time.</param>
        /// <param name="otherInfo">Other info.</param>
        /// <param name="providerId">Provider id.</param>
        /// <param name="user">User.</param>
        public virtual ResourceAppointmentEntity CheckInAppointment(IAppointmentAvailability service, IAppointmentQueryService queryService, PatientEntity patient, DateTime appointmentDateTime,
            DateTime checkinTime, string otherInfo, string providerId, Person user, string clinicStopCode)
        {
            var appointment = queryService.GetResourceAppointmentEntity(patient.Id, Id, appointmentDateTime);

            if (appointment != null)
            {
                // Checked-in time comes from the caller, while the entry time is taken from the
                // local clock at the moment of the call.
                appointment.CheckedIn = checkinTime;
                appointment.CheckInEntered = DateTime.Now;
                // The user recorded with the check-in; UndoCheckInAppointment clears it together
                // with the two times.
                appointment.CheckInUser = user;

                // An empty otherInfo keeps whatever Other already holds, so check-in can add or
                // replace the note but never clear it.
                if (!string.IsNullOrEmpty(otherInfo))
                {
                    appointment.Other = otherInfo;
                }

                // The purpose of visit comes from the availability service, keyed by string forms
                // of the patient and clinic ids, not from the query service.
                var purposeOfVisit = service.GetAppointmentPurposeOfVisit(patient.Id.ToString(), Id.ToString(), appointmentDateTime);

                // The event is raised after the entity has been updated. providerId and
                // clinicStopCode pass through unchecked. When no purpose of visit is found, the
                // event carries the fixed id "3" instead of null.
                DomainEvents.Raise(new PatientCheckedIn
                    {
                        ClinicId = this.Id.ToString(),
                        ProviderId = providerId,
                        CheckInTime = checkinTime,
                        AppointmentDateTime = appointmentDateTime,
                        PatientId = patient.Id.ToString(),
                        PurposeOfVisit = purposeOfVisit != null ? purposeOfVisit.Id : "3",
                        ClinicStopCode = clinicStopCode
                    });

                return appointment;
            }
            else
            {
                DomainEvents.Raise(new AppointmentNotFound());
                return null;
            }
        }

        /// <summary>
        /// Undoes the check in appointment.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patientId">Patient id.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        public virtual ResourceAppointmentEntity UndoCheckInAppointment(IAppointmentQueryService queryService, long patientId, DateTime appointmentDateTime)
        {
            // Takes a patient id rather than a PatientEntity, so there is no patient object to be
            // null.
            var appointment = queryService.GetResourceAppointmentEntity(patientId, this.Id, appointmentDateTime);

            if (appointment != null)
            {
                // All three check-in fields are cleared together, so no entry time or user is left
                // behind without a check-in time. No event is raised on undo.
                appointment.CheckedIn = null;
                appointment.CheckInEntered = null;
                appointment.CheckInUser = null;
                
                return appointment;
            }

            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Checks out the appointment.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patientId">Patient id.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        /// <param name="checkOutTime">Check out time.</param>
        /// <param name="otherInfo">Other info.</param>
        /// <param name="providerId">Provider id.</param>
        /// <param name="user">User.</param>
        public virtual ResourceAppointmentEntity CheckOutAppointment(IAppointmentQueryService queryService, long patientId, DateTime appointmentDateTime,
            DateTime checkOutTime, string otherInfo, string providerId, Person user)
        {
            var appointment = queryService.GetResourceAppointmentEntity(patientId, this.Id, appointmentDateTime);

            if (appointment != null)
            {
                // Mirrors check-in: the given time is stored as CheckedOut, while CheckOutEntered
                // takes the local clock at the moment of the call.
                appointment.CheckedOut = checkOutTime;
                appointment.CheckOutEntered = DateTime.Now;
                appointment.CheckOutUser = user;

                if (!string.IsNullOrEmpty(otherInfo))
                {
                    appointment.Other = otherInfo;
                }

                // PatientId is read from appointment.Patient, not from the patientId argument, so
                // that navigation must be loaded. Unlike PatientCheckedIn, this event carries no
                // clinic or provider.
                DomainEvents.Raise(new PatientCheckedOut
                    {
                        AppointmentDateTime = appointmentDateTime,
                        PatientId = appointment.Patient.Id.ToString()
                    });

                return appointment;
            }

            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Undoes the check out appointment.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patientId">Patient id.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        public virtual ResourceAppointmentEntity UndoCheckOutAppointment(IAppointmentQueryService queryService, long patientId, DateTime appointmentDateTime)
        {
            var appointment = queryService.GetResourceAppointmentEntity(patientId, this.Id, appointmentDateTime);

            if (appointment != null)
            {
                // Clears the three check-out fields together, leaving the check-in fields alone,
                // and raises no event.
                appointment.CheckedOut = null;
                appointment.CheckOutEntered = null;
                appointment.CheckOutUser = null;

                return appointment;
            }

            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Cancels the appointment.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patient">Patient.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        public virtual ResourceAppointmentEntity CancellAppointment(IAppointmentQueryService queryService, PatientEntity patient, DateTime appointmentDateTime)
        {
            // A null patient returns null at once without raising AppointmentNotFound; no other
            // appointment method here has this guard.
            if (patient == null)
            {
                return null;
            }

            var appointment = queryService.GetResourceAppointmentEntity(patient.Id, Id, appointmentDateTime);

            if (appointment != null)
            {
                // Cancelling only sets the flag; the appointment stays in its slot, unlike
                // RemoveAppointment.
                appointment.AppointmentCancelled = true;
                
                return appointment;
            }

            DomainEvents.Raise(new AppointmentNotFound());
            return null;
        }

        /// <summary>
        /// Removes the appointment.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patientId">Patient id.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        public virtual bool RemoveAppointment(IAppointmentQueryService queryService, long patientId, DateTime appointmentDateTime)
        {
            // remove appointment
            var appointment = queryService.GetResourceAppointmentEntity(patientId, this.Id, appointmentDateTime);

            // A missing appointment returns false and raises no AppointmentNotFound, unlike the
            // other appointment methods.
            if (appointment != null)
            {
                // Matches the slot by Id against appointment.Parent, which must be non-null.
                // SingleOrDefault throws InvalidOperationException if two slots in TimeSlots share
                // that Id.
                ResourceAppointmentSlotEntity timeSlot = TimeSlots.SingleOrDefault(x => x.Id == appointment.Parent.Id);

                if (timeSlot != null)
                {
                    timeSlot.Appointments.Remove(appointment);
                    // True means the parent slot was found and Remove was called on it. False
                    // covers both a missing appointment and a parent slot that is not in
                    // TimeSlots.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes all appointments.
        /// </summary>
        /// <param name="queryService">Query service.</param>
        /// <param name="patientId">Patient id.</param>
        /// <param name="appointmentDateTime">Appointment date time.</param>
        public virtual bool RemoveAllAppointments(IAppointmentQueryService queryService, long patientId, DateTime appointmentDateTime)
        {
            // remove all appointments
            var appointments = queryService.GetAllResourceAppointmentEntities(patientId, Id, appointmentDateTime);

            // A null or empty result from the query service returns false.
            if (appointments != null && appointments.Any())
            {
                foreach (ResourceAppointmentEntity appointment in appointments)
                {
                    // Each appointment is matched to its parent slot by Id. An appointment whose
                    // slot is not in TimeSlots is skipped without notice.
                    ResourceAppointmentSlotEntity timeSlot = TimeSlots.SingleOrDefault(x => x.Id == appointment.Parent.Id);

                    if (timeSlot != null)
                    {
                        timeSlot.Appointments.Remove(appointment);
                    }
                }

                // Returns true whenever at least one appointment was found, even if none of their
                // slots was in TimeSlots.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks the slot for a booking from the fill counts. With 3 filled of 4 available it
        /// returns a slot. With 4 of 4 it returns one only when overbook is true. With 5 of 4 it
        /// returns null even with overbook. The slot is the existing entry at that exact time, or
        /// else a new slot that is not added to TimeSlots.
        /// </summary>
        private ResourceAppointmentSlotEntity GetAppointmentTimeSlot(DateTime timeSlot, int slotsFilled, int slotsAvailable, bool overbook)
        {
            if (slotsFilled < slotsAvailable)
            {
                var temp = TimeSlots.FirstOrDefault(x => x.AppointmentDateTime == timeSlot);
                // The new slot gets timeSlot as both AppointmentDateTime and IEN. It is built even
                // when an existing slot is found, and is then discarded.
                var workTimeSlot = new ResourceAppointmentSlotEntity { AppointmentDateTime = timeSlot, IEN = timeSlot, Clinic = this };

                if (temp == null)
                {
                    temp = workTimeSlot;
                }
                
                return temp;
            }
            else if (slotsFilled == slotsAvailable && overbook)
            {
                // The same lookup as the first branch, reached only when the slot is exactly full
                // and overbooking was requested.
                var temp = TimeSlots.FirstOrDefault(x => x.AppointmentDateTime == timeSlot);
                var workTimeSlot = new ResourceAppointmentSlotEntity { AppointmentDateTime = timeSlot, IEN = timeSlot, Clinic = this };

                if (temp == null)
                {
                    temp = workTimeSlot;
                }

                return temp;
            }
            else
            {
                // A full slot without overbook, or a count already past the limit, gives no slot.
                return null;
            }
        }

        /// <summary>
        /// Changes the general configuration.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="abbreviation">Abbreviation.</param>
        /// <param name="telephone">Telephone.</param>
        /// <param name="multipleClinicCodesUsed">If set to <c>true</c> multiple clinic codes used.</param>
        /// <param name="service">Service.</param>
        public virtual void ChangeGeneralConfiguration(string name, string abbreviation, string telephone, bool multipleClinicCodesUsed, ISchedulingService service)
        {
            // Checks the new name against other clinics, passing this clinic's id. Nothing returns
            // after the event, so the fields below are assigned whether or not the name is taken,
            // unless the event handling itself stops the call.
            if (service.IsClinicExist(name, this.Id.ToString()))
            {
                DomainEvents.Raise(new ClinicAlreadyExist());
            }

            this.Name = name;
            this.Abbreviation = abbreviation;
            this.Telephone = telephone;
            // ClinicParameter must already be set; CreateClinic sets it through CreateParameter.
            this.ClinicParameter.MultipleClinicCodesUsed = multipleClinicCodesUsed;
        }

        /// <summary>
        /// Creates the clinic.
        /// </summary>
        /// <returns>The clinic.</returns>
        /// <param name="name">Name.</param>
        /// <param name="abbreviation">Abbreviation.</param>
        /// <param name="locationType">Location type.</param>
        /// <param name="service">Service.</param>
        public static Clinic CreateClinic(string name, string abbreviation, LocationType locationType, ISchedulingService service)
        {
            // The same duplicate-name check, with string.Empty in place of an id. As in
            // ChangeGeneralConfiguration, the clinic is still built after the event is raised.
            if (service.IsClinicExist(name, string.Empty))
            {
                DomainEvents.Raise(new ClinicAlreadyExist());
            }
            
            // Type stores only locationType.Code, while TypeExtension keeps the whole object, so
            // locationType must not be null. ClinicConfiguration starts empty.
            var clinic = new Clinic
                {
                    Name = name,
                    Abbreviation = abbreviation,
                    Type = locationType.Code,
                    TypeExtension = locationType,
                    ClinicConfiguration = new ClinicConfiguration()
                };

            // Resource and parameter are created after the object exists so they can point back at
            // it. The resource takes the same name as the clinic.
            clinic.CreateResource(name);
            clinic.CreateParameter();

            return clinic;
        }

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        public virtual void CreateParameter()
        {
            // Replaces any existing ClinicParameter, and with it its owners and overbook users,
            // with a fresh one linked to this clinic.
            this.ClinicParameter = new ClinicParameter
                {
                    Clinic = this
                };
        }

        /// <summary>
        /// Creates the resource.
        /// </summary>
        /// <param name="name">Name.</param>
        public virtual void CreateResource(string name)
        {
            // Replaces any existing Resource, and with it its ResourceUsers, with a new one that
            // has only this clinic and the name set.
            this.Resource = new Resource
                {
                    Clinic = this,
                    Name = name
                };
        }

        #region Clinic User maintenance

        /// <summary>
        /// Adds the provider.
        /// </summary>
        /// <param name="provider">Provider.</param>
        /// <param name="defaultProvider">Default provider.</param>
        public virtual void AddProvider(Person provider, bool? defaultProvider)
        {
            // Only AddProvider creates a missing configuration. RemoveClinicProvider and
            // SetDefaultProvider assume one exists.
            if (this.ClinicConfiguration == null)
            {
                this.ClinicConfiguration = new ClinicConfiguration();
            }

            this.ClinicConfiguration.AddProvider(provider, defaultProvider, this);
        }

        /// <summary>
        /// Removes the clinic provider.
        /// </summary>
        /// <param name="clinicProviderId">Clinic provider id.</param>
        public virtual void RemoveClinicProvider(string clinicProviderId)
        {
            // Throws if ClinicConfiguration is null, for example on a clinic built without
            // CreateClinic.
            this.ClinicConfiguration.RemoveProvider(clinicProviderId);
        }

        /// <summary>
        /// Sets the default provider.
        /// </summary>
        /// <param name="clinicProviderId">Clinic provider id.</param>
        /// <param name="providerId">Provider id.</param>
        public virtual void SetDefaultProvider(string clinicProviderId, string providerId)
        {
            this.ClinicConfiguration.SetDefaultProvider(clinicProviderId, providerId);
        }

        /// <summary>
        /// Synchronizes the parameters1.
        /// </summary>
        /// <param name="service">Service.</param>
        public virtual void SynchronizeParameters1(ISchedulingService service)
        {
            int i;
            // Copies from configuration to resource: the time scale is derived from the configured
            // display increments. SynchronizeParameters2 copies in the opposite direction.
            i = service.GetTimeScaleFromDisplayIncrements(this.ClinicConfiguration.DisplayIncrementsPerHour);
            this.Resource.TimeScale = i;
        }

        /// <summary>
        /// Synchronizes the parameters2.
        /// </summary>
        /// <param name="service">Service.</param>
        public virtual void SynchronizeParameters2(ISchedulingService service)
        {
            var incrementsPerHour = service.GetDisplayIncrementsPerHour();

            // When TimeScale is null, the configuration is left unchanged.
            if (this.Resource.TimeScale != null)
            {
                // Picks the first entry whose Name contains the time scale's digits, so list order
                // matters. A TimeScale of 5 matches a name containing "15" if that entry comes
                // first.
                var displayIncrementsPerHour = incrementsPerHour.FirstOrDefault(x => x.Name.Contains(this.Resource.TimeScale.Value.ToString()));

                if (displayIncrementsPerHour != null)
                {
                    this.ClinicConfiguration.DisplayIncrementsPerHour = displayIncrementsPerHour;
                    // Both configuration values change only when a match is found, and
                    // AppointmentLength takes the time scale value itself.
                    this.ClinicConfiguration.AppointmentLength = this.Resource.TimeScale.Value;
                }
            }
        }

        /// <summary>
        /// Synchronizes the roll and scroll users.
        /// </summary>
        /// <param name="service">Service.</param>
        public virtual void SynchronizeRollnScrollUsers(ISchedulingService service)
        {
            // Copies users from the configuration and parameter lists into the resource. Each user
            // is matched with == against ResourceUsers, then either added or synchronised through
            // the Resource methods. The three loops below repeat this for privileged users, owners
            // and overbook users.
            foreach (ClinicPrivilegedUserEntity user in this.ClinicConfiguration.PrivilegedUsers)
            {
                var addClinicUser = user.PrivilegedUser;
                ResourceUser tempUser = this.Resource.ResourceUsers.FirstOrDefault(x => x.User == addClinicUser);

                if (tempUser == null)
                {
                    this.Resource.SyncAddResourceUser(addClinicUser, service);
                }
                else
                {
                    this.Resource.SynchResourceUser(addClinicUser, tempUser, service);
                }
            }

            // The same add-or-synchronise step for clinic owners.
            foreach (ClinicOwnerEntity user in this.ClinicParameter.Owners)
            {
                var addClinicUser = user.Owner;
                ResourceUser tempUser = this.Resource.ResourceUsers.FirstOrDefault(x => x.User == addClinicUser);

                if (tempUser == null)
                {
                    this.Resource.SyncAddResourceUser(addClinicUser, service);
                }
                else
                {
                    this.Resource.SynchResourceUser(addClinicUser, tempUser, service);
                }
            }

            // The same add-or-synchronise step for overbook users.
            foreach (OverbookUserEntity user in this.ClinicParameter.OverbookUsers)
            {
                var addClinicUser = user.User;
                ResourceUser tempUser = this.Resource.ResourceUsers.FirstOrDefault(x => x.User == addClinicUser);

                if (tempUser == null)
                {
                    this.Resource.SyncAddResourceUser(addClinicUser, service);
                }
                else
                {
                    this.Resource.SynchResourceUser(addClinicUser, tempUser, service);
                }
            }
        }

        /// <summary>
        /// Synchronizes the users.
        /// </summary>
        /// <param name="service">Service.</param>
        public virtual void SynchronizeUsers2(ISchedulingService service)
        {
            // Copies in the opposite direction to SynchronizeRollnScrollUsers: from resource users
            // into the parameter and configuration lists. Both overbook levels are fetched once
            // before the loop.
            OverbookLevel masterOverbookLevel = service.GetMasterOverbookLevel();
            OverbookLevel regularOverbookLevel = service.GetRegularOverbookLevel();

            foreach (ResourceUser user in this.Resource.ResourceUsers)
            {
                // The master level needs Overbook and MasterOverbook both true. MasterOverbook
                // true with Overbook false adds no overbook user.
                if (user.MasterOverbook != null && user.Overbook && user.MasterOverbook.Value)
                {
                    // synchronize overbook
                    this.ClinicParameter.AddOverbookUser(user.User, masterOverbookLevel);
                }
                else if (user.Overbook)
                {
                    this.ClinicParameter.AddOverbookUser(user.User, regularOverbookLevel);
                }
                // Both modify flags make the user an owner. ModifyAppointments alone makes them a
                // privileged user. ModifySchedule alone adds nothing.
                if (user.ModifySchedule && user.ModifyAppointments)
                {
                    this.ClinicParameter.AddClinicOwner(user.User);
                }
                else if (user.ModifyAppointments)
                {
                    // Passes the clinic reached through user.Resource, not this, so that
                    // navigation must be loaded.
                    this.ClinicConfiguration.AddPrivilegedUser(user.User, user.Resource.Clinic);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance is user privileged the specified queryService context.
        /// </summary>
        /// <returns><c>true</c> if this instance is user privileged the specified queryService context; otherwise, <c>false</c>.</returns>
        /// <param name="queryService">Query service.</param>
        /// <param name="context">Context.</param>
        public virtual bool IsUserPrivileged(IAppointmentQueryService queryService, Brinotec.Infrastructure.Core.RequestContext context)
        {
            // A supervisor counts as privileged for every clinic, without a query.
            if (context.IsInRole("SchedulingSupervisor"))
            {
                return true;
            }

            // Without a user on the context, a null id goes to the query service, and that service
            // decides.
            var userId = context.User != null ? context.User.Value.ToString() : null;

            return queryService.IsUserPrivileged(userId, Id);
        }

        /// <summary>
        /// Adds the edit clinic user.
        /// </summary>
        /// <param name="user">User.</param>
        /// <param name="canModifyAppointments">If set to <c>true</c> can modify appointments.</param>
        /// <param name="canModifySchedule">If set to <c>true</c> can modify schedule.</param>
        /// <param name="canOverbook">If set to <c>true</c> can overbook.</param>
        /// <param name="masterOverbook">If set to <c>true</c> master overbook.</param>
        public virtual void AddEditClinicUser(Person user, bool canModifyAppointments, bool canModifySchedule, bool canOverbook, bool masterOverbook)
        {
            // Updates the existing resource user when one matches by ==; otherwise it creates one
            // linked to this Resource.
            ResourceUser entity = this.Resource.ResourceUsers.FirstOrDefault(x => x.User == user);

            if (entity == null)
            {
                entity = new ResourceUser
                {
                    User = user,
                    Resource = this.Resource
                };

                this.Resource.ResourceUsers.Add(entity);
            }

            entity.ModifyAppointments = canModifyAppointments;
            entity.ModifySchedule = canModifySchedule;
            entity.Overbook = canOverbook;
            // All four flags are overwritten on every call, so passing false revokes a right.
            entity.MasterOverbook = masterOverbook;
        }

        #endregion //-Clinic User Maintenance-//
    }
}
