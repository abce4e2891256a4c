/*
 * Sets up one shared object map and registers the reference-data types that can be looked up by
 * name. ReferenceDataController later turns a URL segment into one of these types through the same
 * routing service and maps the rows it loads through the IReferenceData map. Configure therefore
 * has to run before any reference-data request is served.
 */
using AutoMapper;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Common.Resources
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
            // ReferenceDataController maps repository results onto ReferenceData through this map,
            // so every type registered below must implement IReferenceData.
            // The static mapper takes one configuration; Reset lets a second kernel in the process configure it again.
            Mapper.Reset();
            Mapper.Initialize(cfg =>
            {
                cfg.CreateMap<IReferenceData, ReferenceData>();
                // Any ServerConfiguration-to-ConfiguredFacility mapping elsewhere relies on this
                // entry being part of the single configuration.
                cfg.CreateMap<ServerConfiguration, ConfiguredFacility>();
            });

            // Each string is the dataType segment a client sends to
            // ReferenceData/{dataType}/{search}. A type that is not listed here makes that
            // endpoint return an empty array.
            referenceDataRouting.Add<State>("State");
            referenceDataRouting.Add<PatientResidence>("PatientResidence");
            referenceDataRouting.Add<Relationship>("Relationship");
            referenceDataRouting.Add<Sex>("Sex");
            referenceDataRouting.Add<EmploymentStatus>("EmploymentStatus");
            referenceDataRouting.Add<Facility>("Facility");
            referenceDataRouting.Add<IcdDiagnosis>("IcdDiagnosis");
            referenceDataRouting.Add<HospitalLocationService>("HospitalLocationService");
            referenceDataRouting.Add<InsurerStatus>("InsurerStatus");
            referenceDataRouting.Add<InsurerType>("InsurerType");
            referenceDataRouting.Add<TypeOfInsurer>("TypeOfInsurer");
            referenceDataRouting.Add<InsurerScreenDisplay>("InsurerScreenDisplay");
            referenceDataRouting.Add<RxBillingStatus>("RxBillingStatus");
            referenceDataRouting.Add<ClinicStop>("ClinicStop");
            referenceDataRouting.Add<Condition>("Condition");
        }
    }
}
