/*
 * Logs the start of discovery, then scans assemblies whose file names match *.Domain.dll for
 * classes deriving from IPatientRecordCheck. Each class is registered as an IPatientRecordCheck
 * through PatientRecordCheckBindingGenerator.
 */
using Brinotec.Infrastructure.Events;
using Ninject;
using Ninject.Extensions.Conventions;
using Ninject.Extensions.Conventions.Syntax;
using Ninject.Modules;
using Ninject.Syntax;
using Ninject.Web.Common;
using NLog;

namespace Brinotec.Infrastructure.DI
{
    public class PatientRecordNotificationModule : NinjectModule
    {
        private readonly Logger log;

        public PatientRecordNotificationModule()
        {
            this.log = LogManager.GetLogger("PatientRecordNotificationModule");
        }

        public override void Load()
        {
            log.Info("Discovering Record Checks");

            Kernel.Bind(
                scanner => scanner.FromAssembliesMatching("*.Domain.dll").SelectAllClasses()
                .InheritedFrom<IPatientRecordCheck>()
                .BindWith<PatientRecordCheckBindingGenerator>()
                .Configure(b =>
                           {
                               // Transient, so every resolve creates new check instances instead
                               // of sharing one between callers.
                               b.InTransientScope();
                               return;
                           })
                );
        }
    }

}
