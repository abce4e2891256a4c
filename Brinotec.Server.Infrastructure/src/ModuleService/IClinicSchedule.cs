/*
 * Returns the patients on one clinic's schedule, given the clinic id and a start and end date.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;

namespace Brinotec.Infrastructure.ModuleService
{
    public interface IClinicSchedule
    {
        List<Patient> GetClinicSchedule(string clinicId, System.DateTime startdate, System.DateTime endDate);
    }
}
