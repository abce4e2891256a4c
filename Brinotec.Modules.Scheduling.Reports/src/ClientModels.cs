/*
 * Gets the third next available appointment from today for each clinic, which a report can bind
 * to. It first sets up the request context for the given server and facility, then resolves the
 * scheduling service, then queries each clinic in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ninject;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Reports
{
    [System.ComponentModel.DataObject]
    public class ClientModels : List<NextAvailableAppointment>
    {
        /// <summary>
        /// The clinics argument must be an object array, or the cast below throws.
        /// </summary>
        public List<NextAvailableAppointment> GetClientModels(object clinics, string serverId, string facilityId)
        {
            // A facilityId that is not a number throws FormatException here, before any context is
            // set.
            long fac = Int64.Parse(facilityId);
            var requestContext = ReportsContainerProvider.Instance.Container.Get<Brinotec.Infrastructure.Core.RequestContext>();
            requestContext.Initialize(serverId, facilityId);
            // Resolved after the request's context is set above, so the service sees this
            // report's server and facility.
            var schedulingService = ReportsContainerProvider.Instance.Container.Get<ISchedulingService>();
            StringBuilder builder = new StringBuilder();
            List<NextAvailableAppointment> thirdNextAvaliableModel = new List<NextAvailableAppointment>();

            foreach (object clinic in (object[])clinics)
            {
                builder.Append(clinic + ",");

                // Adds one result per clinic, in input order, using each clinic's ToString value
                // as its id.
                thirdNextAvaliableModel.Add(schedulingService.GetThirdNextAvailableForClinic(clinic.ToString(), DateTime.Today));

            }
            // For clinics {7, 9} the builder holds "7,9,", which becomes "7,9".
            if (builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);//remove the last comma


            return thirdNextAvaliableModel;
        }
    }
}
