/// <summary>
/// Numbers scheduling errors from 2001, one per member in declaration order, so ClinicAlreadyExists
/// is 2009.
/// </summary>
public enum SchedulingErrorCodes
{
    TimeSlotIsNotValid = 2001,
    TimeSlotIsFull,
    PatientHasConflictingAppointments,
    AppointmentNotFound,
    UserIsNotPrivileged,
    PatientIsDeceased,
    UserAlreadyAssignedToResource,
    ClinicIsNotConfigured,
    ClinicAlreadyExists
}
