/*
 * Gives report code one shared access point to the Ninject kernel and to short-lived database
 * sessions, and runs the small lookups the reports need. Each query method opens a
 * ReportUnitOfWork through GetUnitOfWork. GetUnitOfWork reads the user and server ids from the
 * forms-authentication ticket of the current HTTP request and resolves the server configuration
 * from the kernel. Container must be assigned before GetUnitOfWork runs for an authenticated user,
 * and ReportsModule.Load does this. The queries use positional ? placeholders, which AddParameter
 * fills.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Web;
using System.Web.Security;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure;
using Ninject;

namespace Brinotec.Modules.Scheduling.Reports
{
    public class ReportsContainerProvider
    {
        /// <summary>
        /// Created on first access through Provider and then reused for every later call.
        /// </summary>
        private static ReportsContainerProvider _provider;

        public IKernel Container { get; set; }

        public static ReportsContainerProvider Instance
        {
            get { return Provider; }
        }

        private static ReportsContainerProvider Provider
        {
            get
            {
                if (_provider == null)
                {
                    _provider = new ReportsContainerProvider();
                }

                return _provider;
            }
        }

        public Brinotec.Infrastructure.Core.ReportUnitOfWork GetUnitOfWork()
        {
            var userId = string.Empty;
            Brinotec.Infrastructure.Core.ServerConfiguration serverConfiguration = null;

            // For a request not authenticated by forms authentication the cast yields null, so the
            // unit of work gets an empty user id and a null server configuration.
            var identity = HttpContext.Current.User.Identity as FormsIdentity;
            if (identity != null)
            {
                // UserDataCookie parses the ticket's user data string, and its UserId and ServerId
                // feed the unit of work.
                var userData = new UserDataCookie(identity.Ticket.UserData);

                var facilityConfigurationService = Container.Get<Brinotec.Infrastructure.Service.IFacilityConfigurationService>();
                userId = userData.UserId;
                serverConfiguration = facilityConfigurationService.Get(userData.ServerId);
            }

            return new Brinotec.Infrastructure.Core.ReportUnitOfWork(userId, serverConfiguration);
        }

        public string GetFacilityName(string facilityId)
        {
            // The session is opened inside the using block, so it lives only as long as this
            // call's unit of work.
            using (var unitOfWork = Instance.GetUnitOfWork())
            {
                var cacheConnection = unitOfWork.StartSession();

                var selectCmd = new StringBuilder();
                selectCmd.Append("select Name from BMW.INSTITUTION where IEN = ?");

                var adapter = new CacheDataAdapter(selectCmd.ToString(), cacheConnection);
                AddParameter(adapter.SelectCommand, facilityId);

                return adapter.SelectCommand.ExecuteScalar().ToString();
            }
        }

        public string GetUserName(string userId)
        {
            using (var unitOfWork = Instance.GetUnitOfWork())
            {
                var cacheConnection = unitOfWork.StartSession();

                var selectCmd = new StringBuilder();
                selectCmd.Append("select Name from BMW.NEW_PERSON where IEN = ?");

                var adapter = new CacheDataAdapter(selectCmd.ToString(), cacheConnection);
                AddParameter(adapter.SelectCommand, userId);

                return adapter.SelectCommand.ExecuteScalar().ToString();
            }
        }

        public IDataAdapter GetClinics(string userId, string facilityId)
        {
            using (var unitOfWork = Instance.GetUnitOfWork())
            {
                var cacheConnection = unitOfWork.StartSession();

                var selectCmd = new StringBuilder();
                // The derived table pairs each resource-user row with its resource's hospital
                // location id, name and institution. The 1=1 lets each filter below begin with "
                // and".
                selectCmd.Append("select * from (select res.Hospital_location as ID, res.Name, (select institution from BMW.hospital_location where IEN = res.HOSPITAL_LOCATION ) as Facility, usr.USERNAME as UserId from BMW.BSDX_RESOURCE_USER as usr join BMW.BSDX_RESOURCE as res on usr.RESOURCENAME = res.IEN) where 1=1");

                // These clauses must stay in the same order as the AddParameter calls below,
                // because the ? placeholders are bound by position: userId first, then facilityId.
                selectCmd.Append(" and UserId = ?");
                selectCmd.Append(" and Facility = ?");

                var adapter = new CacheDataAdapter(selectCmd.ToString(), cacheConnection);
                AddParameter(adapter.SelectCommand, userId);
                AddParameter(adapter.SelectCommand, facilityId);

                return adapter;
            }
        }

        private static void AddParameter(DbCommand command, string value)
        {
            var parameter = command.CreateParameter();
            // A null argument is bound as DBNull.Value. Each call appends the next positional
            // parameter, so the call order decides which ? it fills.
            parameter.Value = (object)value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }
}
