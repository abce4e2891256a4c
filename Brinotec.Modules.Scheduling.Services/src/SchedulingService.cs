/*
 * Provides clinic scheduling data from two sources: reference records looked up by fixed codes
 * through the query repository, and access blocks fetched by named queries on the session with
 * positional parameters. GetAvailibilityConfigurationParameters joins the two by attaching blocks
 * to a configuration record. GetThirdNextAvailableForClinic walks forward day by day and cuts each
 * block into time-scale steps. It subtracts overlapping active appointments from each step's slot
 * count and adds up what is left until three free slots are found.
 */
using System;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Attributes;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Service;

namespace Brinotec.Modules.Scheduling.Services
{
	[Transient]
	public class SchedulingService : ISchedulingService
    {
        private readonly IQueryRepository repository;
        private readonly IUnitOfWork unitOfWork;
       
		public SchedulingService(IQueryRepository repository, IUnitOfWork unitOfWork)
		{
            this.repository = repository;
            this.unitOfWork = unitOfWork;
		}

        public LocationType DefaultClinicType()
        {
            const string code = "1";
            // SingleOrDefault returns null when no row has this code and throws if several do; the
            // overbook level lookups below behave the same.
            return repository.Query<LocationType>().SingleOrDefault(x => x.Id == code);
        }

        public OverbookLevel GetMasterOverbookLevel()
        {
            const string code = "M";
            return repository.Query<OverbookLevel>().SingleOrDefault(x => x.Id == code);
        }

        public OverbookLevel GetRegularOverbookLevel()
        {
            const string code = "R";
            return repository.Query<OverbookLevel>().SingleOrDefault(x => x.Id == code);
        }

        public int GetTimeScaleFromDisplayIncrements(DisplayIncrementsPerHour displayIncrementsPerHour)
        {
            // Strips the -MIN suffix, so 15-MIN gives 15; a name that is not a number after that
            // throws FormatException.
            return Convert.ToInt32(displayIncrementsPerHour.Name.Replace("-MIN", ""));
        }
   

        public System.Collections.Generic.List<DisplayIncrementsPerHour> GetDisplayIncrementsPerHour()
        {
            return repository.Query<DisplayIncrementsPerHour>().ToList();
        }

        public SchedulingResourceParameters GetSchedulingResourceParameters(string clinicId)
        {
            return repository.Query<SchedulingResourceParameters>().FirstOrDefault(x => x.ClinicParameters.ID == clinicId);
        }
   
        public System.Collections.Generic.List<AccessBlock> GetAccessBlocks(string resourceId, DateTime currentDate, DateTime endDate)
        {
            // Parameters are bound by position, so the order must match the query: resource, start
            // date, end date.
            var query = unitOfWork.Session.GetNamedQuery("GetAccessBlocks");
            query.SetParameter<string>(0, resourceId);
            query.SetParameter<DateTime>(1, currentDate);
            query.SetParameter<DateTime>(2, endDate);
            return query.List<AccessBlock>().ToList();
        }

        public System.Collections.Generic.List<AccessBlock> GetAvailableSlots(string resourceIds, DateTime currentDate, DateTime endDate)
        {
            var query = unitOfWork.Session.GetNamedQuery("GetAvailableSlots");
            query.SetParameter<string>(0, resourceIds);
            query.SetParameter<DateTime>(1, currentDate);
            query.SetParameter<DateTime>(2, endDate);
            return  query.List<AccessBlock>().ToList(); 
        }


        public SchedulingConfigurationParameters GetSchedulingConfigurationParameters(string clinicId)
        {
            return repository.Query<SchedulingConfigurationParameters>().FirstOrDefault(x => x.ClinicParameters.ID == clinicId);
        }

        public AvailibilityConfigurationParameters GetAvailibilityConfigurationParameters(string clinicId)
        {
            // Unlike the other per-clinic lookups, this matches the record's own ID against
            // clinicId.
            var configParameters = repository.Query<AvailibilityConfigurationParameters>().FirstOrDefault(x => x.ID == clinicId);
           
            var query = unitOfWork.Session.GetNamedQuery("GetConfigAccessBlocks");
            query.SetParameter<string>(0, configParameters == null?null:configParameters.ID);
            query.SetParameter<DateTime>(1, DateTime.Today.AddYears(1));
            // The block query is listed only when a configuration was found, so an unknown clinic
            // returns null and no blocks are fetched.
            if (configParameters != null)
            {
                configParameters.AddAccessBlocks(query.List<AccessBlock>());
            }
           
            return configParameters;
        }

        public bool IsClinicExist(string name, string clinicId)
        {
            // An empty clinic id (a new clinic) excludes no location; the id is a number in the database.
            var clinics = repository.Query<HospitalLocation>().Where(x => x.Name.Equals(name));
            // Leaves out the clinic being edited, so saving a clinic under its own name is not
            // reported as a duplicate.
            return (string.IsNullOrEmpty(clinicId) ? clinics : clinics.Where(x => x.ID != clinicId)).Count() > 0;
        }

        public NextAvailableAppointment GetThirdNextAvailableForClinic(string clinicId, DateTime date)
        {
            // The resource supplies the time scale and name; with no match, reading resource.ID
            // below throws NullReferenceException.
            var resource = repository.Query<SchedulingResource>().FirstOrDefault(x => x.HospitalLocation != null && x.HospitalLocation.ID == clinicId);
            var dayOfWeek = 0;
            // counter adds up free slots across all days checked, not per day.
            var counter = 0;
            var found = false;
            while (!found)
            {
                var tempDate = date.AddDays(dayOfWeek);
               
                var query = unitOfWork.Session.GetNamedQuery("GetAccessBlocks");
                query.SetParameter<long>(0, resource.ID);
                query.SetParameter<DateTime>(1, tempDate);
                query.SetParameter<DateTime>(2, tempDate);

                // The same day is passed as start and end; the result is narrowed to blocks on
                // that weekday and ordered by start time.
                var availabilities = query.List<AccessBlock>().ToList().Where(x => x.DayOfWeek == tempDate.DayOfWeek).OrderBy(x=>x.StartTime).ToList();
                // Active appointments from one minute after tempDate to one minute before the next
                // day; at midnight, an appointment at exactly 00:00 falls outside.
                var startDate = tempDate.AddMinutes(1);
                var endDate = tempDate.AddDays(1).AddMinutes(-1);
                var appointments = repository.Query<Appointment>().Where(x =>
                                                                               x.ClinicId == clinicId &&
                                                                               x.AppointmentDateTime >= startDate &&
                                                                               x.AppointmentDateTime <= endDate &&
                                                                               x.Status == null).ToList();

                foreach (var availability in availabilities)
                {
                    var time = availability.StartTime.TimeOfDay;
                    // A 09:00–10:00 block with a 15-minute scale gives steps at 09:00, 09:15,
                    // 09:30 and 09:45.
                    while (time < availability.EndTime.TimeOfDay)
                    {
                        var startTime = tempDate + time;
                        var endTime = tempDate + time.Add(new TimeSpan(0, (int) resource.TimeScale, 0));
                           
                        // Collects appointments that run across the step's start, run across its
                        // end, or lie inside it.
                        var availabilityAppointments = appointments.Where(x => 
                                                                            (x.AppointmentDateTime <= startTime && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) > startTime) ||
                                                                            (x.AppointmentDateTime < endTime && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) >= endTime) ||
                                                                            (x.AppointmentDateTime >= startTime && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) < startTime)
                                                                                  || (x.AppointmentDateTime >= startTime && x.AppointmentDateTime.AddMinutes(x.LengthOfAppt) <= endTime) 
                                                                                  ).ToList();
                        // An overbooked step adds nothing; Slots 2 with one booking adds 1, so
                        // three such steps reach the target.
                        if (availability.Slots > availabilityAppointments.Count())
                        {
                            counter += (availability.Slots - availabilityAppointments.Count());
                        }
                        if (counter >= 3)
                        {
                            found = true;
                            // NumberOfDays is how many days after the start date the third free
                            // slot turned up, as text.
                            return new NextAvailableAppointment
                                       {
                                           ClinicName = resource.Name,
                                           Date = tempDate,
                                           NumberOfDays = dayOfWeek.ToString(),
                                       };
                        }
                        time = time.Add(new TimeSpan(0, (int) resource.TimeScale, 0));
                    }
                }
                dayOfWeek++;
                // Days 0 through 90 are checked, 91 in all; with fewer than three free slots an
                // empty result is returned.
                if (dayOfWeek > 90)
                {
                    break;
                }
            }

            return new NextAvailableAppointment();
        }     
	}   
}
