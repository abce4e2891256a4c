/*
 * Hands the kernel to DomainEvents.Container, then registers every IEventHandler class found in
 * assemblies whose file names match *.Domain.dll. EventHandlerBindingGenerator binds each one to
 * its IEventHandler<T> interface, and a new instance is created on every resolve.
 */
using Ninject.Infrastructure.Language;
using Ninject.Modules;
using Ninject.Parameters;
using Ninject.Selection.Heuristics;
using Ninject.Web.Common;
using System.Data.SqlClient;
using Ninject.Extensions.Conventions;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Extensions.Conventions.Syntax;
using Ninject.Syntax;
using Brinotec.Infrastructure.Ninject;
using Brinotec.Infrastructure.Events;

namespace Brinotec.Infrastructure.DI
{
    public class EventBrokerModule : NinjectModule
    {
        public override void Load()
        {

            // Gives DomainEvents the same kernel that receives the handler bindings below.
            Events.DomainEvents.Container = Kernel;

            Kernel.Bind(scanner => scanner.FromAssembliesMatching("*.Domain.dll").SelectAllClasses()
                                                      .InheritedFrom<IEventHandler>()
                                                      .BindWith<EventHandlerBindingGenerator>()
                                                      .Configure(b => b.InTransientScope()));
        }

    }
}
