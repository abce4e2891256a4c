/*
 * Gives report code one shared access point to the Ninject kernel and to per-request data
 * sessions. Container must be assigned, as ReportsModule.Load does, before GetUnitOfWork, Get or
 * GetClinics run, since each resolves services from it. GetUnitOfWork and Get both read the forms
 * ticket of the current HTTP request, so HttpContext.Current and its User must be set. GetClinics
 * opens a session through GetUnitOfWork and wraps a parameterised clinic query in a data adapter.
 */
using System.Data;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Service;
using Ninject;
using Ninject.Parameters;
using System.Web;
using System.Web.Security;
using Brinotec.Common.Models;
using System.Text;
using InterSystems.Data.CacheClient;

namespace Brinotec.Modules.PatientInsurance.Reports
{
    public class ReportsContainerProvider
    {
        /// <summary>
        /// Created on first read of Instance and then reused for the life of the process, because
        /// the field is static.
        /// </summary>
        private static ReportsContainerProvider _provider;      

        /// <summary>
        /// Stays null until something assigns it, so it has to be set before any method below
        /// resolves a service.
        /// </summary>
        public IKernel Container { get; set; }

        public static ReportsContainerProvider Instance => Provider;

        private static ReportsContainerProvider Provider
        {
            get
            {
                return _provider ?? (_provider = new ReportsContainerProvider());
            }
        }

        public ReportUnitOfWork GetUnitOfWork()
        {
            // Without a forms identity these defaults stand, and the unit of work gets an empty
            // user id and a null server configuration.
            var userId = string.Empty;
            ServerConfiguration serverconfig = null;
            var identity = HttpContext.Current.User.Identity as FormsIdentity;
            if (identity != null)
            {
                var cookie = new UserDataCookie(identity.Ticket.UserData);
                var configurationService = Container.Get<IFacilityConfigurationService>();
                userId = cookie.UserId;
                // The server id carried in the ticket's user data selects the server configuration
                // passed to the unit of work.
                serverconfig = configurationService.Get(cookie.ServerId);
            }

            return new ReportUnitOfWork(userId, serverconfig);
        }

        /// <summary>
        /// The kernel's T for the report being rendered. The report service's request carries no
        /// Server-ID header, so the request context first gets the server and user of the forms
        /// ticket and the facility, as DivisionHandler does for ClaimForm requests.
        /// </summary>
        public T Get<T>(string facilityId)
        {
            var identity = HttpContext.Current.User.Identity as FormsIdentity;
            if (identity != null)
            {
                var cookie = new UserDataCookie(identity.Ticket.UserData);
                long userId;
                // A user id that does not parse, such as "abc", becomes null instead of throwing,
                // while "42" becomes 42.
                Container.Get<RequestContext>().Initialize(cookie.ServerId, facilityId, long.TryParse(cookie.UserId, out userId) ? userId : (long?)null, cookie.Roles);
            }

            // Without a forms identity, T is resolved without initializing the request context
            // first.
            return Container.Get<T>();
        }

        public IDataAdapter GetClinics(string userId, string facilityId)
        {
            var session = Instance.GetUnitOfWork();

            using (session)
            {
                var connection = session.StartSession();

                var queryString = new StringBuilder();
                // The inner select aliases its columns, so the outer where can filter on UserId
                // and Facility, and "where 1=1" lets each filter start with " and".
                queryString.Append(@"select * from (select res.Hospital_location as ID, res.Name, (select institution from BMW.hospital_location where IEN = res.HOSPITAL_LOCATION ) as Facility, usr.USERNAME as UserId from BMW.BSDX_RESOURCE_USER as usr join BMW.BSDX_RESOURCE as res on usr.RESOURCENAME = res.IEN) where 1=1");
         
                queryString.Append(" and UserId = ?");
                queryString.Append(" and Facility = ?");

                var command = new CacheCommand(queryString.ToString(), connection);
                // The placeholders are positional "?" marks, so parameters must be added in filter
                // order: user first, then facility.
                command.Parameters.Add(new CacheParameter { ParameterName = "UserId", Value = userId });
                command.Parameters.Add(new CacheParameter { ParameterName = "Facility", Value = facilityId });

                return new CacheDataAdapter(command);
            }
        }
    }
}
