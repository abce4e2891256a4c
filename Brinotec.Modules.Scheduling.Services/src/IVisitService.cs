/*
 * Contract for visit and appointment actions run through named database queries; ids are passed as
 * numeric text, and CreateVisit and DeleteVisit also return the raw query result through error.
 */
namespace Brinotec.Modules.Scheduling.Services
{
    public interface IVisitService
    {
        long CreateVisit(string patientIen, string visitDateTime, string clinicIen, string providerIen, string appointmentDateTime, string type, string clinicStopCode, out string error);
        
        long DeleteVisit(string patientIen, string visitDateTime, string appointmentIen, string clinicIen, string appointmentDateTime, out string error);
        
        string MakeAppointment(string patientIen, string clinicIen, string appointmentDateTime, int lengthOfAppointment, 
                              string otherInfo, string walkInOrScheduled, int slots, bool overbook, string userId, string facilityId);
        
        /// <summary>
        /// The cancel events return 0 when either id is not numeric.
        /// </summary>
        int PreCancelEvent(string patientIen, string clinicIen, string appointmentDateTime);
        
        int PostCancelEvent(string patientIen, string clinicIen, string appointmentDateTime);

    }
}
