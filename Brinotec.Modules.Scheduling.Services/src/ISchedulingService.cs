/*
 * Contract for clinic scheduling lookups: default clinic type, overbook levels, display increments
 * and their minute scale, per-clinic parameter records, access blocks over a date range, clinic
 * name uniqueness and the third next available appointment.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Services
{
	public interface ISchedulingService
    {
        LocationType DefaultClinicType();
        OverbookLevel GetMasterOverbookLevel();
        int GetTimeScaleFromDisplayIncrements(DisplayIncrementsPerHour displayIncrementsPerHour);
        OverbookLevel GetRegularOverbookLevel();
        List<DisplayIncrementsPerHour> GetDisplayIncrementsPerHour();
        SchedulingResourceParameters GetSchedulingResourceParameters(string clinicId);
        List<AccessBlock> GetAccessBlocks(string resourceId, DateTime startDate, DateTime endDate);
        List<AccessBlock> GetAvailableSlots(string resourceIds, DateTime startDate, DateTime endDate);
        SchedulingConfigurationParameters GetSchedulingConfigurationParameters(string clinicId);
        AvailibilityConfigurationParameters GetAvailibilityConfigurationParameters(string clinicId);
        bool IsClinicExist(string name, string clinicId);
        /// <summary>
        /// The implementation here searches forward from date, day by day for up to 90 days, until
        /// three free slots have been counted.
        /// </summary>
        NextAvailableAppointment GetThirdNextAvailableForClinic(string clinicId, DateTime date);
    }
}
