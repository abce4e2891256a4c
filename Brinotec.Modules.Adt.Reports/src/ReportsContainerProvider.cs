/*
 * Keeps one shared provider whose Ninject kernel is set by ReportsModule.Load, and builds report
 * units of work from the current web request's forms-authentication ticket.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Adt.Shared.Models;
using Ninject;
using System.Web;
using System.Web.Security;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Modules.Adt.Reports
{
    public class ReportsContainerProvider
    {

        /// <summary>
        /// Created on first read of Instance and reused after that.
        /// </summary>
        private static ReportsContainerProvider _provider;

        public static ReportsContainerProvider Instance
        {
            get { return Provider; }
        }

        private static ReportsContainerProvider Provider
        {
            get { return _provider ?? (_provider = new ReportsContainerProvider()); }
        }

        public IKernel Container { get; set; }


        /// <summary>
        /// Needs HttpContext.Current and a set Container. For a FormsIdentity, the ticket's user
        /// data gives the user id and server id, and the server id is looked up through
        /// IFacilityConfigurationService. Any other identity gives an empty user id and a null
        /// server configuration.
        /// </summary>
        public Brinotec.Infrastructure.Core.ReportUnitOfWork GetUnitOfWork()
        {
            string userId = string.Empty;
            ServerConfiguration serverInfo = null;
            var identity = HttpContext.Current.User.Identity as FormsIdentity;
            if (identity != null)
            {
                var userData = new UserDataCookie(identity.Ticket.UserData);
                var svc = Container.Get<IFacilityConfigurationService>();
                userId = userData.UserId;
                serverInfo = svc.Get(userData.ServerId);
            }
            return new Brinotec.Infrastructure.Core.ReportUnitOfWork(userId, serverInfo);
        }




    }
}
