/*
 * Contract for checking and recording access to sensitive patient records. The check returns a
 * parsed record, and the other two methods return raw result text.
 */
using Brinotec.Common.Models;

namespace Brinotec.Common.Services
{
    public interface ISensitivePatientTrackingService
    {
        SensitivePatientRecord CheckSensitivePatientRecordAccess(long patientIen, string menuOption, string facility, string user);
        string TrackSensitivePatientRecordAccess(long patientIen, string menuOption, string facility, string user);
        string CheckAndSilentTrackPatientRecordAccess(long patientIen, string menuOption, string facility, string user);
    }
}
