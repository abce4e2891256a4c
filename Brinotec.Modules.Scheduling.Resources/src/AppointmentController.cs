/*
 * Exposes appointments in two ways. Get builds a repository query and applies the caller's OData
 * filter, ordering, skip and top in turn. CheckForUpdatedAppointments returns one clinic's
 * appointments inside a time window that changed since the caller's last refresh, so a client can
 * poll for changes.
 */
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.OData.Query;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class AppointmentController : ApiController
    {
        private readonly IQueryRepository repository;

        public AppointmentController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        ///     returns an IQueryable of appointments
        /// </summary>
        [ApiDoc("Gets an IQueryable of appointments from the BMW.BSDX_APPOINTMENT_VIEW table")]
        [PatientLogging]
        public IQueryable<Appointment> Get(ODataQueryOptions options)
        {
            IQueryable<Appointment> results = repository.Query<Appointment>();

            // The options are applied in OData order: filter, then ordering, then skip, then top.
            // Paging therefore counts only filtered, sorted rows; for example, skip 20 with top 10
            // yields rows 21 to 30 of that order.
            if (options.Filter != null)
            {
                results = options.Filter.ApplyTo(results, new ODataQuerySettings()) as IQueryable<Appointment>;
            }
            if (options.OrderBy != null)
            {
                results = options.OrderBy.ApplyTo(results);
            }
            if (options.Skip != null)
            {
                results = options.Skip.ApplyTo(results, new ODataQuerySettings());
            }
            if (options.Top != null)
            {
                results = options.Top.ApplyTo(results, new ODataQuerySettings());
            }

            return results;
        }

        [HttpGet]
        [Route("Appointment/CheckForUpdatedAppointments/{startTime}/{endTime}/{clinicId}/{lastRefreshed}")]
        public List<Appointment> CheckForUpdatedAppointments(long startTime, long endTime, string clinicId, long lastRefreshed)
        {
            // All three long arguments are DateTime tick counts, not Unix times.
            var start = new DateTime(startTime);
            var end = new DateTime(endTime);
            // The refresh time is moved back 30 seconds so changes entered just before the last
            // poll are returned again rather than missed; a poll at 10:00:00 looks back to
            // 09:59:30.
            var lastRefreshedDateTime = new DateTime(lastRefreshed).AddSeconds(-30);

            // The clinic and date filter runs in the repository query. ToList then materialises
            // the rows, and the change test runs in memory, matching when check-in, check-out,
            // no-show/cancel or scheduled time is at or after the cutoff.
            var appointments = repository
                .Query<Appointment>()
                .Where(x => x.ClinicId == clinicId &&
                            x.AppointmentDateTime >= start &&
                            x.AppointmentDateTime <= end).ToList()
                    .Where(x => (x.CheckInEntered >= lastRefreshedDateTime ||
                                 x.CheckOutEntered >= lastRefreshedDateTime  ||
                                 x.NoShowCancelDateTime >= lastRefreshedDateTime ||
                                 x.ScheduledOn >= lastRefreshedDateTime)).ToList();

            if (!appointments.Any())
            {
                return new List<Appointment>();
            }

            return appointments;
        }
    }
}
