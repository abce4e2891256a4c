/*
 * Wires Ninject into the web host: WebActivator calls Start before the application starts and Stop
 * at shutdown, and both use the static bootstrapper. Start builds the kernel through CreateKernel,
 * which loads the modules and then runs the ModuleConfiguration they bind. Start then hands that
 * kernel to Web API's resolver and to DivisionHandler, and sets up formatters, message handlers
 * and the documentation provider.
 */
[assembly: WebActivator.PreApplicationStartMethod( typeof( Brinotec.Host.App_Start.NinjectWebCommon ), "Start" )]
[assembly: WebActivator.ApplicationShutdownMethodAttribute( typeof( Brinotec.Host.App_Start.NinjectWebCommon ), "Stop" )]

namespace Brinotec.Host.App_Start
{
    using System;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Dependencies;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.Channels;
    using Brinotec.Infrastructure.DI;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Formatters;
    using Brinotec.Infrastructure.Ninject;

    using Microsoft.Web.Infrastructure.DynamicModuleHelper;
    using Ninject;
    using Ninject.Web.Common;

    public static class NinjectWebCommon
    {
        /// <summary>
        /// Starts the application
        /// </summary>
        public static void Start() 
        {
            // Both modules are registered before the kernel is built; the per-request module
            // releases request-scoped objects when each request ends.
            DynamicModuleUtility.RegisterModule(typeof(OnePerRequestHttpModule));
            DynamicModuleUtility.RegisterModule(typeof(NinjectHttpModule));
            // Calls CreateKernel and keeps the result, so every later use of bootstrapper.Kernel
            // in this method needs this line to run first.
            bootstrapper.Initialize(CreateKernel);

            GlobalConfiguration.Configuration.DependencyResolver = new NinjectDependencyResolver(bootstrapper.Kernel);
            // Swaps out the first default formatter rather than adding another one.
            GlobalConfiguration.Configuration.Formatters[0] = new JsonMediaTypeFormatter();
            GlobalConfiguration.Configuration.Formatters.Add( new PdfMediaTypeFormatter()); // Register formatter for Pdf
            // Web API runs these handlers in the order added for requests and in reverse order for
            // responses, so caching wraps the other three.
            GlobalConfiguration.Configuration.MessageHandlers.Add(new CachingChannel());
            GlobalConfiguration.Configuration.MessageHandlers.Add(new LoggingChannel());
            GlobalConfiguration.Configuration.MessageHandlers.Add(new UriFormatExtensionMessageChannel());
            GlobalConfiguration.Configuration.MessageHandlers.Add( new DivisionHandler( bootstrapper.Kernel ) );
            GlobalConfiguration.Configuration.Services.Replace( typeof( System.Web.Http.Description.IDocumentationProvider ), new DocProvider() );
        }

        /// <summary>
        /// Stops the application.
        /// </summary>
        public static void Stop()
        {
            bootstrapper.ShutDown();
        }

        /// <summary>
        /// Creates the kernel that will manage your application.
        /// </summary>
        /// <returns>The created kernel.</returns>
        private static IKernel CreateKernel()
        {
            var kernel = new StandardKernel
            (
                new QueryServiceModule(),
                new InfrastructureModule(),
                new PersistenceModule(),
                new MessageBrokerModule(),
                new EventBrokerModule(),
                new PatientRecordNotificationModule(),
                new SignalModule()
            );
            // Code that takes a Func<IKernel> gets the kernel only when it calls the function,
            // reached through a new Bootstrapper.
            kernel.Bind<Func<IKernel>>().ToMethod(ctx => () => new Bootstrapper().Kernel);
            RegisterServices(kernel);

            return kernel;
        }

        /// <summary>
        /// Load your modules or register your services here!
        /// </summary>
        /// <param name="kernel">The kernel.</param>
        private static void RegisterServices(IKernel kernel)
        {
            // Resolved only after all seven modules have loaded, so one of them must bind
            // ModuleConfiguration.
            var moduleConfig = kernel.Get<ModuleConfiguration>();
            moduleConfig.ConfigureModule();
        }

        /// <summary>
        /// Need a bootstrapper for the Ninject.Web.Common startup.
        /// </summary>
        private static readonly Bootstrapper bootstrapper = new Bootstrapper();
    }
}
