/*
 * Registers the module's reference data model types with the routing service when the module is
 * configured.
 */
using Brinotec.Infrastructure;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Resources
{
    public class ModuleConfiguration : IModuleConfiguration
    {
        private readonly IReferenceDataRoutingService referenceDataRouting;

        public ModuleConfiguration(IReferenceDataRoutingService referenceDataRoutingService)
        {
            referenceDataRouting = referenceDataRoutingService;
        }

        /// <summary>
        /// Each Add pairs a model type with a name spelled exactly like the type. Exposing a new
        /// reference table through this routing takes one more Add line, with its model type and
        /// the matching name.
        /// </summary>
        public void Configure(IContainer container)
        {
            referenceDataRouting.Add<AdmissionSource>("AdmissionSource");
            referenceDataRouting.Add<PatientMovementAdmissionType>("PatientMovementAdmissionType");
            referenceDataRouting.Add<WardLocationNursingService>("WardLocationNursingService");
            referenceDataRouting.Add<AuthorizationDateBedType>("AuthorizationDateBedType");
            referenceDataRouting.Add<SeriouslyIll>("SeriouslyIll");
            referenceDataRouting.Add<RoomBedDescription>("RoomBedDescription");
            referenceDataRouting.Add<MasOutOfService>("MasOutOfService");
            referenceDataRouting.Add<FinalASheetDefault>("FinalASheetDefault");
            referenceDataRouting.Add<ChartDeficiencyGrouping>("ChartDeficiencyGrouping");
        }
    }
}
