/*
 * Registers query-side components in a fixed sequence. It scans module configurations from
 * *.Resources.dll and services from *.Services.dll, binds report routing, and loads the Ninject
 * modules in *.Reports.dll. It then adds reference data routing and a singleton
 * ModuleConfiguration that receives the kernel itself.
 */
using Brinotec.Infrastructure.Service;
using Ninject.Extensions.Conventions;
using Ninject.Modules;
using Ninject.Web.Common;
using NLog;

namespace Brinotec.Infrastructure.DI
{
      public class QueryServiceModule : NinjectModule
      {
            private readonly Logger log;

            public QueryServiceModule()
            {
                  log = LogManager.GetLogger("QueryServiceModule");
            }

            public override void Load()
            {
                  log.Info("Discovering Resources");

                  log.Info("Discovering Modules");

                  // Each IModuleConfiguration class is bound, transient, to every interface it
                  // implements.
                  Kernel.Bind(scanner => scanner.FromAssembliesMatching("*.Resources.dll").SelectAllClasses().InheritedFrom<IModuleConfiguration>().BindAllInterfaces()
                                                    .Configure(b =>
                    {
                          b.InTransientScope();
                          return;
                    }
                    ));

                  log.Info("Discovering Services");

                  // Uses the default-interface convention, where a class Foo is bound as IFoo,
                  // with one instance per web request.
                  Kernel.Bind(scanner => scanner.FromAssembliesMatching("*.Services.dll").SelectAllClasses().BindDefaultInterface().Configure(x =>
                        {
                              x.InRequestScope();
                              return;
                        }));

                  Bind<IReportRoutingService>().To<ReportRoutingService>().InSingletonScope();

                  log.Info("Discovering Reports");

                  // Loads the NinjectModule types found in assemblies matching this pattern into
                  // the same kernel.
                  Kernel.Load(new[] { "*.Reports.dll" });

                  Bind<IReferenceDataRoutingService>().To<ReferenceDataRoutingService>().InSingletonScope();

                  // Sets ModuleConfiguration's Kernel property to this kernel when the instance is
                  // created.
                  Bind<ModuleConfiguration>().ToSelf().InSingletonScope().WithPropertyValue("Kernel",Kernel);
            }
      }
}
