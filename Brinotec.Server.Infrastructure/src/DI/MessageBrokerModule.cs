/*
 * Ninject module that binds the message bus once per web request. It also scans domain assemblies
 * for message handler classes and registers them.
 */
using Brinotec.Infrastructure.Core;
using Ninject.Extensions.Conventions;
using Ninject.Extensions.Conventions.Syntax;
using Ninject.Modules;
using Ninject.Web.Common;
using Brinotec.Infrastructure.Ninject;

namespace Brinotec.Infrastructure.DI
{
    public class MessageBrokerModule : NinjectModule
    {
        public override void Load()
        {
            // Both interfaces share this one binding, so within a request IMessageBus and IBus
            // resolve to the same MessageBus.
            Bind<IMessageBus, IBus>().To<MessageBus>().InRequestScope();

            // Only assemblies whose file name matches *.Domain.dll are scanned. Each
            // IMessageHandler class is bound by MessageHandlerBindingGenerator, and a new handler
            // is created on every resolution.
            Kernel.Bind(scanner => scanner.FromAssembliesMatching("*.Domain.dll").SelectAllClasses()
                                                      .InheritedFrom<IMessageHandler>()
                                                      .BindWith<MessageHandlerBindingGenerator>()
                                                      .Configure(b => b.InTransientScope()));
        }
    }
}
