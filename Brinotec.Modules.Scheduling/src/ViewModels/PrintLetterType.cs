/*
 * Letter kinds for printing, split by appointment event and who cancelled.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    public enum PrintLetterType
    {
        PreAppointment,
        NoShow,
        CancelledByClinic,
        CancelledByPatient,
        FutureAppointment
    }
}
