/*
 * Declares a region-tagged patient check exposing its error codes; Verify takes id, active,
 * eligibility and update-time inputs.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;

namespace Brinotec.Infrastructure
{
    public interface IPatientRecordCheck
    {
        string Region { get; }
        IEnumerable<string> ErrorCodes { get; }
        IList<ErrorWarningNotification> Verify(long patientId, bool recordIsActive, bool eligible, System.DateTime updatedOn);
    }
}
