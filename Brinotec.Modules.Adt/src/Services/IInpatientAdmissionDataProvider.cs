/*
 * Observable source pushing whole lists of current inpatient admissions; TrackAdmissions starts
 * tracking, optionally with a refresh, and StopTracking takes a service name.
 */
using System;
using System.Collections.Generic;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IInpatientAdmissionDataProvider : IObservable<IList<CurrentInpatientAdmission>>
    {
        void TrackAdmissions(bool refresh = false);
        void StopTracking(string service);
    }
}
