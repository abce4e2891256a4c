/*
 * Exposes patient insurance data through Web API controllers, each of which wraps an injected
 * IQueryRepository and either looks up one record by id or returns a query built on it. For
 * methods marked [Queryable], the caller's OData options further shape the returned query, while
 * the prior authorization listing applies filter, order, skip and top itself. Id parameters arrive
 * as strings: some go straight to the repository, one is parsed as a 64-bit number, and one is
 * matched as the prefix of a compound key. ModuleConfiguration registers the module's domain
 * services with the container and adds its reference data types to the routing service under
 * string keys.
 */
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using System;
using System.Linq;
using System.Web.Http;
using Brinotec.Modules.PatientInsurance.Models;
using System.Web.Http.OData.Query;
using Brinotec.Modules.PatientInsurance.Domain.Services;
using Brinotec.Infrastructure.Channels;

namespace Brinotec.Modules.PatientInsurance.Resources {
    #region PatientPrivateInsurerController
    /// <summary>
    /// Lists private insurer records whose compound ID begins with the given patient id followed by
    /// a pipe.
    /// </summary>
    public class PatientPrivateInsurerController : ApiController {
        private readonly IQueryRepository repository;

        public PatientPrivateInsurerController(IQueryRepository repository) {
            this.repository = repository;
        }

        /// <summary>
        /// With [Queryable], OData options in the request such as $filter or $top are applied to
        /// the query after this method builds it.
        /// </summary>
        [PatientLogging]
        [Queryable]
        [ApiDoc("Gets an IQueryable of private insurers for a patient from the BMW.INSURER_9000006C9000006_11 table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<PatientPrivateInsurer> Get(string id) {
            // A blank id would turn the prefix into a bare "|", so null, empty and whitespace ids
            // are rejected with an ArgumentException before any query is built.
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException();
            // The pipe keeps neighbouring ids apart: for id "12" the prefix is "12|", which
            // matches "12|3" but not "123|1", a key that a plain StartsWith("12") would also
            // match.
            return repository.Query<PatientPrivateInsurer>().Where(x => x.ID.StartsWith(id + '|'));
        }
    }
    #endregion

    #region PolicyHolderController
    public class PolicyHolderController : ApiController {
        private readonly IQueryRepository repository;

        public PolicyHolderController(IQueryRepository repository) {
            this.repository = repository;
        }

        [ApiDoc("Gets a policy holder by id from the BMW.POLICY_HOLDER table")]
        [ApiParameterDoc("id", "POLICY_HOLDER IEN")]
        public PolicyHolder Get(string id) {
            // The id is parsed as a 64-bit number before lookup. A non-numeric value throws
            // FormatException, a value beyond the Int64 range throws OverflowException, and a null
            // id converts to 0 rather than throwing.
            return repository.GetById<PolicyHolder>(Convert.ToInt64(id));
        }

        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of policy holder from the BMW.POLICY_HOLDER table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<PolicyHolder> Search(string search) {
            // "~all" is a sentinel that skips filtering and returns every policy holder. Any other
            // value is a case-insensitive prefix match, so an empty string also matches every row,
            // and a null search throws when the text is decoded.
            search = Brinotec.Infrastructure.Util.DataEncoder.DecodeParameter(search);
            return (search == "~all") ? repository.Query<PolicyHolder>() : repository.Query<PolicyHolder>().Where(a => a.PolicyHolderName.ToUpper().StartsWith(search.ToUpper()));
        }
    }
    #endregion

    #region PolicyMemberController
    public class PolicyMemberController : ApiController {
        private readonly IQueryRepository repository;

        public PolicyMemberController(IQueryRepository repository) {
            this.repository = repository;
        }

        [Queryable]
        [ApiDoc("Gets an IQueryable of private insurers for a policy holder from the BMW.INSURER_9000006C9000006_11 table")]
        [ApiParameterDoc("id", "POLICY_HOLDER IEN")]
        public IQueryable<PatientPrivateInsurer> Get(string id) {
            // Selects insurer records by their policy holder's numeric ID rather than by the
            // compound patient prefix, so the string id is converted to Int64 to compare with
            // PolicyHolder.ID.
            return repository.Query<PatientPrivateInsurer>().Where(a => a.PolicyHolder.ID == Convert.ToInt64(id));
        }
    }
    #endregion

    #region PriorAuthorizationController
    public class PriorAuthorizationController : ApiController {
        private readonly IQueryRepository repository;

        public PriorAuthorizationController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [ApiDoc("Gets a prior authorization by id from the BMW.AG_PRIOR_AUTHORIZATIONS_VIEW table")]
        [ApiParameterDoc("id", "Prior Authorization IEN")]
        public PriorAuthorization GetById(string id) {
            // Unlike PolicyHolderController, this passes the id to the repository as a string
            // without parsing.
            return repository.GetById<PriorAuthorization>(id);
        }

        [PatientLogging]
        [ApiDoc("Gets an IQueryable of prior authorizations from the BMW.AG_PRIOR_AUTHORIZATIONS_VIEW table")]
        public IQueryable<PriorAuthorization> Get(ODataQueryOptions options) {
            var results = repository.Query<PriorAuthorization>();
            // Filtering comes first so that paging counts only matching rows. ApplyTo returns a
            // non-generic IQueryable, hence the cast back to the typed query.
            if (options.Filter != null) {
                results = (IQueryable<PriorAuthorization>)options.Filter.ApplyTo(results, new ODataQuerySettings());
            }
            // Ordering is applied before paging so that skip and top count positions in the
            // caller's chosen order.
            if (options.OrderBy != null) {
                results = options.OrderBy.ApplyTo(results);
            }
            // Skip must run before Top. With $skip=10 and $top=5 the result is rows 11 to 15,
            // whereas taking first would keep 5 rows and then skip all of them.
            if (options.Skip != null) {
                results = options.Skip.ApplyTo(results, new ODataQuerySettings());
            }
            if (options.Top != null) {
                results = options.Top.ApplyTo(results, new ODataQuerySettings());
            }
            return results;
        }
    }
    #endregion

    #region ReleaseOfInformationController
    public class ReleaseOfInformationController : ApiController {
        private readonly IQueryRepository repository;

        public ReleaseOfInformationController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [Queryable]
        [ApiDoc("Gets an IQueryable of release of information by patient id from the RELEASE_OF_INFORMATION_9000001C9000001_03601 table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<ReleaseOfInformation> Get(string id) {
            // Matches the patient id exactly and returns releases newest first by
            // ReleaseOfInformationDate.
            return repository.Query<ReleaseOfInformation>().Where(p => p.Patient.ID == id).OrderByDescending(x => x.ReleaseOfInformationDate);
        }
    }
    #endregion

    #region ResourceSequenceGroupController
    /// <summary>
    /// Coverage-order groups of a patient.
    /// </summary>
    public class ResourceSequenceGroupController : ApiController {
        private readonly IQueryRepository repository;

        public ResourceSequenceGroupController(IQueryRepository repository) {
            this.repository = repository;
        }

        [Queryable]
        [ApiDoc("Gets an IQueryable of a patient's insurer sequencing groups")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<ResourceSequenceGroup> Get(string id) {
            // Compares the patient id as given, with no trimming or prefix logic.
            return repository.Query<ResourceSequenceGroup>().Where(a => a.Patient.ID == id);
        }

        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of resource sequence groups")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<ResourceSequenceGroup> Search(string search) {
            // Despite the parameter name, the term is treated as a patient id and compared
            // exactly, so this returns the same rows as Get for the same value.
            return repository.Query<ResourceSequenceGroup>().Where(a => a.Patient.ID == search);
        }
    }
    #endregion

    #region ResourceSequenceController
    public class ResourceSequenceController : ApiController {
        private readonly IQueryRepository repository;

        public ResourceSequenceController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [Queryable]
        [ApiDoc("Gets an IQueryable of insurance sequence by patient id from the AG_SEQUENCE_VIEW table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<ResourceSequenceItem> Get(string id) {
            // Returns the sequence items of one patient by exact match on Patient.ID.
            return repository.Query<ResourceSequenceItem>().Where(a => a.Patient.ID == id);
        }
    }
    #endregion

    #region ThirdPartyLiabilityController
    public class ThirdPartyLiabilityController : ApiController {
        private readonly IQueryRepository repository;

        public ThirdPartyLiabilityController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [ApiDoc("Gets a third party injury date by id from the BMW.DATE_OF_INJURY_9000041C9000041_0101 table")]
        [ApiParameterDoc("id", "DATE_OF_INJURY_9000041C9000041_0101 IEN")]
        public DateOfThirdPartyInjury Get(string id) {
            // Single-record lookup by the string id. Whatever the repository returns for an
            // unknown id is passed straight back to the caller.
            return repository.GetById<DateOfThirdPartyInjury>(id);
        }
    }
    #endregion

    #region VisitTypesController
    public class VisitTypesController : ApiController {
        private readonly IQueryRepository repository;

        public VisitTypesController(IQueryRepository repository) {
            this.repository = repository;
        }

        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of visit types from the BMW.f3p_VISIT_TYPE table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<VisitType> Search(string search) {
            // Uses the same "~all" sentinel as PolicyHolderController.Search, but the term is not
            // decoded. Instead it is trimmed and upper-cased while Name is compared as stored, so
            // " ab " becomes "AB" and matches a name stored as "ABC" but not one stored as "Abc".
            return (search == "~all") ? repository.Query<VisitType>() : repository.Query<VisitType>().Where(x => x.Name.StartsWith(search.Trim().ToUpper()));
        }
    }
    #endregion

    #region WorkmansCompensationController
    public class WorkmansCompensationController : ApiController {
        private readonly IQueryRepository repository;

        public WorkmansCompensationController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [ApiDoc("Gets a workmen's comp injury by id from the BMW.DATE_OF_WC_INJURY_9000042C9000042_11 table")]
        [ApiParameterDoc("id", "DATE_OF_WC_INJURY_9000042C9000042_11 IEN")]
        public DateOfWcInjury Get(string id) {
            // Lookup by the string id with no parsing, in the same way as the third-party
            // liability lookup.
            return repository.GetById<DateOfWcInjury>(id);
        }
    }
    #endregion

    #region RailroadEligibleController
    public class RailroadEligibleController : ApiController {
        private readonly IQueryRepository repository;

        public RailroadEligibleController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [ApiDoc("Gets a railroad eligibility by id from the BMW.RAILROAD_ELIGIBLE table")]
        [ApiParameterDoc("id", "RAILROAD_ELIGIBLE IEN")]
        public RailroadEligible Get(string id) {
            // Railroad, Medicaid and Medicare eligibility follow one pattern: the string id goes
            // directly to GetById for the matching entity type.
            return repository.GetById<RailroadEligible>(id);
        }
    }
    #endregion

    #region MedicaidEligibleController
    public class MedicaidEligibleController : ApiController {
        private readonly IQueryRepository repository;

        public MedicaidEligibleController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [ApiDoc("Gets a medicaid eligibility by id from the BMW.MEDICAID_ELIGIBLE table")]
        [ApiParameterDoc("id", "MEDICAID_ELIGIBLE IEN")]
        public MedicaidEligible Get(string id) {
            return repository.GetById<MedicaidEligible>(id);
        }
    }
    #endregion

    #region MedicareEligibleController
    public class MedicareEligibleController : ApiController {
        private readonly IQueryRepository repository;
        private readonly IUnitOfWork unitOfWork;

        public MedicareEligibleController(IQueryRepository repository, IUnitOfWork unitOfWork) {
            this.repository = repository;
            this.unitOfWork = unitOfWork;
        }

        [PatientLogging]
        [ApiDoc("Gets a medicare eligibility by id from the BMW.MEDICARE_ELIGIBLE table")]
        [ApiParameterDoc("id", "MEDICARE_ELIGIBLE IEN")]
        public MedicareEligible Get(string id) {
            return repository.GetById<MedicareEligible>(id);
        }
    }
    #endregion

    #region PatientInsuranceController
    public class PatientInsuranceController : ApiController {
        private readonly IQueryRepository repository;

        public PatientInsuranceController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [Queryable]
        [ApiDoc("Gets an IQueryable of a patient's alternate resources from the BMW.AG_ALTERNATE_RESOURCE_VIEW table")]
        [ApiParameterDoc("id", "VA_PATIENT IEN")]
        public IQueryable<AlternateResource> Get(string id) {
            // Patient is compared here as a plain string, not through a Patient.ID navigation as
            // in the sequence controllers.
            return repository.Query<AlternateResource>().Where(x => x.Patient == id);
        }
    }
    #endregion

    #region PrivateInsurerController
    public class PrivateInsurerController : ApiController {
        private readonly IQueryRepository repository;

        public PrivateInsurerController(IQueryRepository repository) {
            this.repository = repository;
        }

        [PatientLogging]
        [ApiDoc("Gets a private insurer by id from the BMW.INSURER_9000006C9000006_11 table")]
        [ApiParameterDoc("id", "INSURER_9000006C9000006_11 IEN")]
        public PatientPrivateInsurer Get(string id) {
            // Fetches the same PatientPrivateInsurer type as PatientPrivateInsurerController, but
            // by its full compound ID rather than by patient prefix.
            return repository.GetById<PatientPrivateInsurer>(id);
        }
    }
    #endregion

    /// <summary>
    /// Module bootstrap: wires the module's domain services into the container and adds its
    /// reference data types to the injected routing service.
    /// </summary>
    public class ModuleConfiguration : IModuleConfiguration {
        private readonly IReferenceDataRoutingService referenceDataRouting;

        public ModuleConfiguration(IReferenceDataRoutingService referenceDataRoutingService) {
            referenceDataRouting = referenceDataRoutingService;
        }

        /// <summary>
        /// Registers two interface-to-implementation mappings, then adds 19 reference data types to
        /// the routing service, each under a string key equal to its type name. Adding a new
        /// reference type here means supplying both the type argument and its key.
        /// </summary>
        public void Configure(IContainer container) {
            container.Register<ITransactionProcessor, TransactionProcessor>();            
            container.Register<IEligibilityDomainService, EligibilityDomainService>();
            
            referenceDataRouting.Add<MedicareSuffix>("MedicareSuffix");
            referenceDataRouting.Add<MedicareBeneficiary>("MedicareBeneficiary");
            referenceDataRouting.Add<MedicareSecondaryReason>("MedicareSecondaryReason");
            referenceDataRouting.Add<HoldersEmploymentStatus>("HoldersEmploymentStatus");
            referenceDataRouting.Add<RailroadPrefix>("RailroadPrefix");
            referenceDataRouting.Add<RailroadBeneficiary>("RailroadBeneficiary");
            referenceDataRouting.Add<ClaimStatus>("ClaimStatus");
            referenceDataRouting.Add<SequenceCategory>("SequenceCategory");
            referenceDataRouting.Add<CaseType>("CaseType");
            referenceDataRouting.Add<Status>("Status");
            referenceDataRouting.Add<PatientApplicationType>("PatientApplicationType");
            referenceDataRouting.Add<OverallStatusOfApplication>("OverallStatusOfApplication");
            referenceDataRouting.Add<ApplicationSubmittedVia>("ApplicationSubmittedVia");
            referenceDataRouting.Add<EligibilityServiceType>("EligibilityServiceType");
            referenceDataRouting.Add<AuthorizationType>("AuthorizationType");
            referenceDataRouting.Add<AuthorizationStatus>("AuthorizationStatus");
            referenceDataRouting.Add<ServiceCategory>("ServiceCategory");
            referenceDataRouting.Add<CoveragePlanType>("CoveragePlanType");
            referenceDataRouting.Add<EntitledToMedicareBasedOn>("EntitledToMedicareBasedOn");                      
        }
    }
}
