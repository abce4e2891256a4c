/*
 * Registers the infrastructure services with Ninject and logs before and after. Repositories and
 * most services are transient. The configuration, catalog, role-mapping, session-variable and
 * cache services are singletons. The unit of work, request context, current user and action
 * invoker live once per web request, and User is built from that request's RequestContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Channels;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Ninject;
using Ninject.Modules;
using System.Web.Http.Controllers;
using Ninject.Web.Common;
using NLog;
using NHibernate.Cache;
using Brinotec.Infrastructure.Ninject;

namespace Brinotec.Infrastructure.DI
{
    public class InfrastructureModule : NinjectModule
    {
        private readonly Logger log;

        public InfrastructureModule()
        {
            log = LogManager.GetLogger("InfrastructureModule");
        }

        public override void Load()
        {
            log.Info("Initializing Infrastructure Services");

            Bind<IDomainRepository>().To<DomainRepository>();
            // One unit of work per web request, shared by everything resolved during that request.
            Bind<IUnitOfWork>().To<UnitOfWork>().InRequestScope();
            Bind<IStoredProcedureService>().To<StoredProcedureService>();
            Bind<IFacilityConfigurationService>().To<FacilityConfigurationService>().InSingletonScope();
            Bind<IModuleCatalogService>().To<ModuleCatalogService>().InSingletonScope();
            Bind<IRoleMappingService>().To<RoleMappingService>().InSingletonScope();
            Bind<ISessionVariablesService>().To<SessionVariablesService>().InSingletonScope();
            Bind<IPatientUpdateService>().To<PatientUpdateService>();
            Bind<IBusaTrackingService>().To<BusaTrackingService>();
            Bind<IQueryRepository>().To<QueryRepository>();
            Bind<IReferenceDataRepository>().To<ReferenceDataRepository>();
            Bind<IAuthenticationService>().To<AuthenticationService>();
            // currentClassName becomes the full name of the service the consumer was requested as.
            // For example, a logger injected while resolving IQueryRepository is named after
            // IQueryRepository's full type name, not after QueryRepository.
            Bind<ILogger>().To<NLogLogger>().WithConstructorArgument("currentClassName", x => x.Request.ParentContext.Request.Service.FullName);

            Bind<ILevel2Cache>().To<PrevalenceCache>().InSingletonScope();
            Bind<IMemCache>().To<MemCache>().InSingletonScope();
            // The User binding pulls this per-request context from the kernel and turns a null
            // Roles into an empty list.
            Bind<RequestContext>().ToSelf().InRequestScope();
            // The signed-in user of the request, as its context names him (id and roles).
            Bind<User>().ToMethod(x => { var context = x.Kernel.Get<RequestContext>(); return new User { Id = Convert.ToString(context.User), Roles = context.Roles == null ? new List<string>() : context.Roles.ToList() }; }).InRequestScope();
            Bind<IHttpActionInvoker>().To<BrinotecActionInvoker>().InRequestScope();
            Bind<IPatientContextService>().To<PatientContextService>();

            log.Info("Infrastructure Services Initialization complete");
        }
    }
}
