/*
 * Finds open appointment slots across several clinics over a date range. Post resolves each clinic
 * to its scheduling resource parameters, fetches access blocks a week at a time from the
 * scheduling service, and walks the range day by day. For each day that has blocks,
 * GetAvailableSlots loads the clinic's appointments for that day, and GenerateSlots cuts each
 * block into appointment-length slots that still have capacity. The results are then filtered by
 * morning, afternoon or any time, and by the access type's PreventAccess flag.
 */
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AvailableSlotsController : ApiController
    {
        private readonly ISchedulingService schedulingService;
        private readonly IQueryRepository repository;

        public AvailableSlotsController(IQueryRepository repository, ISchedulingService schedulingService)
        {
            this.repository = repository;
            this.schedulingService = schedulingService;
        }

        /// <summary>
        ///     Returns a list available slots for a clinic and date range
        /// </summary>
        [ApiDoc("Returns a list available slots for a clinic and date range")]
        public IList<AvailableSlot> Post(SearchSlotParams inputParams)
        {
            var startDate = inputParams.StartDate;
            var endDate = inputParams.EndDate;

            // Select is deferred, so each time clinics is enumerated, here and again when blocks
            // are matched, the service is called again for every clinic id.
            var clinics = GetSchedulingResourceParameters(inputParams.Clinics);

            var ids = new StringBuilder();

            foreach (var schedulingResourceParameterse in clinics)
            {
                ids.Append(schedulingResourceParameterse.ID + ",");
            }

            // Drops the trailing comma, so clinics with IDs 12 and 34 give "12,34".
            ids.Remove(ids.Length - 1, 1);

            var availableSlots = new List<AvailableSlot>();

            var dateRange = AccessBlockUtility.GetDateRange(startDate.Date, endDate);

            var accessBlocks = new List<AccessBlock>();

            // When the range starts midweek, this loads the blocks for the partial first week up
            // to Saturday. A Sunday start skips this step because the loop's first iteration loads
            // that week.
            if (startDate.DayOfWeek != DayOfWeek.Sunday)
            {
                accessBlocks.AddRange(
                    schedulingService.GetAvailableSlots(
                        ids.ToString(), 
                        startDate, 
                        AccessBlockUtility.EndOfWeek(startDate, DayOfWeek.Saturday)));

                // Keeps only blocks on the requested weekdays, with the latest start first, so
                // each day's slots come out in descending block start order.
                accessBlocks = accessBlocks
                    .Where(x => inputParams.DayOfWeeks.Contains(x.DayOfWeek))
                    .OrderByDescending(x => x.StartTime)
                    .ToList();
            }

            foreach (var currentDate in dateRange)
            {
                // Each Sunday replaces the block list with that week's blocks, Sunday to Saturday,
                // which are then kept until the next Sunday.
                if (currentDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    accessBlocks = schedulingService
                        .GetAvailableSlots(ids.ToString(), currentDate, AccessBlockUtility.EndOfWeek(currentDate, DayOfWeek.Saturday))
                        .ToList();

                    accessBlocks = accessBlocks
                        .Where(x => inputParams.DayOfWeeks.Contains(x.DayOfWeek))
                        .OrderByDescending(x => x.StartTime)
                        .ToList();
                }

                var accessBlocksPerDay = accessBlocks
                    .Where(x => x.DayOfWeek == currentDate.DayOfWeek)
                    .ToList();

                if (accessBlocksPerDay.Count > 0)
                {
                    availableSlots.AddRange(GetAvailableSlots(accessBlocksPerDay, clinics, currentDate, inputParams.SearchTime));
                }

                // A Size of 0 means no limit. The check runs only after a whole day has been
                // added, so the result can exceed Size: with Size 5, days yielding 3 and then 4
                // slots return 7.
                if (inputParams.Size != 0 && availableSlots.Count >= inputParams.Size)
                {
                    return availableSlots;
                }
            }

            return availableSlots;
        }

        private IEnumerable<SchedulingResourceParameters> GetSchedulingResourceParameters
            (IEnumerable<string> clinics)
        {
            return clinics.Select(clinic => schedulingService.GetSchedulingResourceParameters(clinic));
        }

        private IEnumerable<AvailableSlot> GetAvailableSlots(
            IEnumerable<AccessBlock> accessBlocks,
            IEnumerable<SchedulingResourceParameters> param,
            DateTime date,
            SearchTime searchTime)
        {
            var availableSlots = new List<AvailableSlot>();
            
            foreach (AccessBlock accessBlock in accessBlocks)
            {
                // Blocks are matched to clinics by comparing the block's Resource with the
                // parameters' ID; a block with no match, or with no clinic parameters, yields no
                // slots.
                var clinic = param.FirstOrDefault(x => x.ID == accessBlock.Resource);
                if (clinic?.ClinicParameters == null) continue;

                if (clinic.ClinicParameters.MaxDaysForFutureBooking.HasValue)
                {
                    var maxDaysForFutureBooking = clinic.ClinicParameters.MaxDaysForFutureBooking.Value;

                    // This is the booking horizon: with a maximum of 30 days, a date 29 days after
                    // today is searched, and a date 30 or more days after today is skipped.
                    if (date >= DateTime.Today.AddDays(maxDaysForFutureBooking))
                    {
                        continue;
                    }
                }
                
                // Appointments are fetched for 00:01 through 23:59 of the date, keyed by the
                // clinic parameters' ID, with one query per block.
                var appointmentQueryStart = date.Date.AddMinutes(1);
                var appointmentQueryEnd = date.Date.AddDays(1).AddMinutes(-1);

                var clinicAppointments = repository
                    .Query<Appointment>()
                    .Where(x => x.ClinicId == clinic.ClinicParameters.ID &&
                        x.AppointmentDateTime >= appointmentQueryStart &&
                        x.AppointmentDateTime <= appointmentQueryEnd).ToList();
                
                availableSlots.AddRange(GenerateSlots(
                    accessBlock,
                    clinic.ClinicParameters.LengthOfAppointment,
                    date,
                    clinic.ClinicParameters.ID,
                    clinic.Name,
                    searchTime,
                    clinicAppointments));
            }

            var filteredSlots = new List<AvailableSlot>();

            // Slots are split at noon by their start hour, so a 12:00 slot counts as PM and an
            // 11:40 slot as AM; any other SearchTime value leaves the list empty.
            if (searchTime == SearchTime.PM)
            {
                filteredSlots = availableSlots.Where(x => x.Start.Hour >= 12).ToList();
            }
            if (searchTime == SearchTime.AM)
            {
                filteredSlots = availableSlots.Where(x => x.Start.Hour < 12).ToList();
            }
            if (searchTime == SearchTime.Anytime)
            {
                filteredSlots.AddRange(availableSlots);
            }

            // Slots whose access type has PreventAccess set are dropped, and slots with no access
            // type are kept.
            return filteredSlots.Where(x => x.AccessType == null || !x.AccessType.PreventAccess);
        }

        private static IEnumerable<AvailableSlot> GenerateSlots(
            AccessBlock accessBlock,
            long timeScale,
            DateTime date,
            string clinicId,
            string clinicName,
            SearchTime searchTime,
            IEnumerable<Appointment> appointments)
        {
            var availableSlots = new List<AvailableSlot>();

            // Steps from the block's start time of day by LengthOfAppointment minutes while the
            // step is before the end time. An 08:00–09:00 block with 20 minutes gives 08:00, 08:20
            // and 08:40; with 25 minutes it gives 08:00, 08:25 and 08:50, the last ending at
            // 09:15.
            for (TimeSpan ts = accessBlock.StartTime.TimeOfDay;
                ts < accessBlock.EndTime.TimeOfDay;
                ts = ts.Add(new TimeSpan(0, (int)timeScale, 0)))
            {
                var slot = new AvailableSlot
                {
                    ClinicId = clinicId,
                    ClinicName = clinicName,
                    AccessType = accessBlock.AccessType,
                    Start = date + ts,
                    End = (date + ts).AddMinutes(timeScale)
                };

                // Because && binds tighter than ||, each line is one overlap case: an appointment
                // covering the slot start, covering the slot end, or lying wholly inside the slot.
                // Only appointments with a null Status are counted.
                var numberOfAppointments = appointments.Where(x =>
                        x.AppointmentDateTime <= slot.Start && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) > slot.Start ||
                        x.AppointmentDateTime < slot.End && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) >= slot.End ||
                        x.AppointmentDateTime >= slot.Start && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) < slot.Start ||
                        x.AppointmentDateTime >= slot.Start && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) <= slot.End)
                    .Where(x => x.Status == null)
                    .Count();

                // A slot is offered only while its bookings stay below the block's Slots capacity;
                // with Slots 2 and one overlapping appointment, the slot is kept with
                // SlotsRemaining 1.
                if (numberOfAppointments < accessBlock.Slots)
                {
                    slot.TotalSlots = accessBlock.Slots;
                    slot.SlotsRemaining = accessBlock.Slots - numberOfAppointments;

                    availableSlots.Add(slot);
                }
            }
            return availableSlots;
        }
    }
}
