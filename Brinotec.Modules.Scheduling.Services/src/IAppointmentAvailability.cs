/*
 * Contract for the read-only checks made while booking: slot usage, patient conflicts, the default
 * next-available indicator, waiting list lookup and purpose of visit.
 */
using System;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Services
{
	public interface IAppointmentAvailability
    {
        int TimeSlotsBeingUsed(DateTime timeSlot, long clinicId);

        NextAvaApptIndicator DefaultNextAvaApptIndicator();

        bool ConflictingPatientAppointments(DateTime timeSlot, string patientId);

        long GetWaitingListId(string clinicId);

        PurposeOfVisit GetAppointmentPurposeOfVisit(string patientId, string clinicId, DateTime appointmentDateTime);
	}
}
