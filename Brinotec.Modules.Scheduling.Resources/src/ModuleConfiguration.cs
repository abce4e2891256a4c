/*
 * Registers the scheduling module's reference data types with the reference data routing service
 * when the module is configured.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Resources
{
    public class ModuleConfiguration : IModuleConfiguration
    {
        private readonly IReferenceDataRoutingService referenceDataRouting;

        public ModuleConfiguration(IReferenceDataRoutingService referenceDataRoutingService)
        {
            referenceDataRouting = referenceDataRoutingService;
        }

        public void Configure(IContainer container)
        {
            // Each call maps a model type to the route name under which its reference data is
            // served. Each name matches its type name except for CancellationReasonType, which is
            // registered as CancellationReasonTypes, so clients must use the plural form.
            referenceDataRouting.Add<DisplayIncrementsPerHour>("DisplayIncrementsPerHour");
            referenceDataRouting.Add<WaitingListPriority>("WaitingListPriority");
            referenceDataRouting.Add<WaitingListReason>("WaitingListReason");
            referenceDataRouting.Add<CancellationReasonType>("CancellationReasonTypes");
            referenceDataRouting.Add<HospitalLocationService>("HospitalLocationService");
            referenceDataRouting.Add<OverbookLevel>("OverbookLevel");
            referenceDataRouting.Add<ClinicServiceCategory>("ClinicServiceCategory");
        }
    }
}
