/*
 * Scheduling failure codes, numbered from 2001, for unavailable slots and patient conflicts.
 */
namespace Brinotec.Modules.Scheduling.Models
{
    public enum SchedulingErrorCodes
    {
        TheSelectedTimeSlotDoesNotExist = 2001,
        TheSelectedTimeSlotIsFull = 2002,
        PatientHasConflictingAppointments = 2003
    }
}
