/*
 * Registers the patient profile reference-data model types with the shared reference-data routing
 * service when the module is configured. The routing service arrives through the constructor and
 * is kept in a field, so Configure works only on a constructed instance and does all of its work
 * through that one service; the container passed to Configure is not touched here.
 */
using Brinotec.Infrastructure;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Resources
{
    public class ModuleConfiguration : IModuleConfiguration
    {
        /// <summary>
        /// Set once in the constructor; it is the only dependency Configure uses.
        /// </summary>
        readonly IReferenceDataRoutingService referenceDataRouting;

        public ModuleConfiguration(
            IReferenceDataRoutingService referenceDataRoutingService)
        {
            referenceDataRouting = referenceDataRoutingService;
        }

        public void Configure(IContainer container)
        {
            // Each call pairs a model type with a string key spelled the same as the type name,
            // e.g. Race under "Race". The key is a literal, so renaming a class leaves its key
            // unchanged, and adding a new reference type takes both a new class and a new line
            // here.
            referenceDataRouting.Add<Race>("Race");
            referenceDataRouting.Add<Beneficiary>("Beneficiary");
            referenceDataRouting.Add<Ethnicity>("Ethnicity");
            referenceDataRouting.Add<MaritalStatus>("MaritalStatus");
            referenceDataRouting.Add<ReasonForNoSSN>("ReasonForNoSSN");
            referenceDataRouting.Add<Religion>("Religion");
            referenceDataRouting.Add<RaceAndEthnicityCollectionMethod>("RaceAndEthnicityCollectionMethod");
            referenceDataRouting.Add<PatientEligibility>("PatientEligibility");
            referenceDataRouting.Add<AccessTheWebFrom>("AccessTheWebFrom");
            referenceDataRouting.Add<VietnamServiceIndicated>("VietnamServiceIndicated");
            referenceDataRouting.Add<BranchOfService>("BranchOfService");
            referenceDataRouting.Add<RhiStatus>("RhiStatus");
            referenceDataRouting.Add<HomelessType>("HomelessType");
            referenceDataRouting.Add<HomelessStatus>("HomelessStatus");
            referenceDataRouting.Add<MigrantWorkerType>("MigrantWorkerType");
            referenceDataRouting.Add<MigrantWorkerStatus>("MigrantWorkerStatus");
            referenceDataRouting.Add<EnglishProficiency>("EnglishProficiency");
            referenceDataRouting.Add<InterpreterRequired>("InterpreterRequired");
            referenceDataRouting.Add<EligibilityModifiers>("EligibilityModifiers");
            referenceDataRouting.Add<HouseholdIncomePeriod>("HouseholdIncomePeriod");
            referenceDataRouting.Add<SSNVerificationStatus>("SSNVerificationStatus");
            referenceDataRouting.Add<PreferredReminderMethod>("PreferredReminderMethod");
            referenceDataRouting.Add<PatientRecordDisposition>("PatientRecordDisposition");
            referenceDataRouting.Add<PrfType>("PrfType");
            referenceDataRouting.Add<LegalSex>("LegalSex");
            referenceDataRouting.Add<GenderIdentity>("GenderIdentity");
            referenceDataRouting.Add<SexualOrientation>("SexualOrientation");
            referenceDataRouting.Add<Pronouns>("Pronouns");
        }
    }
}
