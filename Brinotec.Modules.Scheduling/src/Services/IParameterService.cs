/*
 * Returns a clinic's scheduling resource parameters and also takes a callback that receives
 * parameters.
 */
using System;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Services
{
    public interface IParameterService
    {
        SchedulingResourceParameters GetParameters(string clinicId, Action<SchedulingResourceParameters> callback);
    }
}
