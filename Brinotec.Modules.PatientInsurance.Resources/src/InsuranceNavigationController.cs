/*
 * Maps an insurer selection to the edit view a client should open and the key-value pair to pass
 * to it. Post switches on the insurer type code, and for some codes on the display code or insurer
 * ID, to pick one of several result builders. Most builders return the insurer ID under
 * InsurerKey. The Medicare and rail road builders instead query the patient's alternate resources:
 * they open an existing record under InsuranceKey or report a conflicting active record of the
 * other kind. Among the paths Post can take, only those two touch the repository.
 */
using System.Linq;
using System.Web.Http;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Resources
{
    public class InsuranceNavigationController : ApiController
    {
        #region Injectable
            private readonly IQueryRepository repository;
            /// <summary>
            /// Key marking Value as the selected insurer ID. Every builder uses it except when an
            /// existing Medicare or rail road resource is found.
            /// </summary>
            private const string InsurerKey = "InsurerId";
            /// <summary>
            /// Key marking Value as the leading part of an existing resource ID. Only the Medicare
            /// and rail road builders set it, when the patient already has that resource, and they
            /// also use it for conflict entries.
            /// </summary>
            private const string InsuranceKey = "InsuranceId";

            public InsuranceNavigationController(IQueryRepository repository)
            {
                this.repository = repository;
            }
        #endregion
    
        /// <summary>
        /// Codes are matched exactly and with case sensitivity. A null code or any code not listed
        /// falls to the default private insurance result.
        /// </summary>
        public InsurerNavigationResult Post(InsurerSelectionParameters insurerSelectionParams)
        {
            switch (insurerSelectionParams.InsurerTypeCode)
            {
                case "D":
                    return GetMedicaidNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);                    
                case "K":
                    // Code K splits on the display code. P opens the private insurance view, and
                    // every other display code, including null, opens the Medicaid view.
                    if (insurerSelectionParams.ScreenDisplayCode == "P")
                    {
                        return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                    }
                    return GetMedicaidNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);                    
                case "MD":
                case "R":
                    // MD and R share one branch that is decided by insurer ID, not by type code.
                    // Exactly "1" goes to the rail road builder, and any other ID, such as "12",
                    // goes to Medicare.
                    if (insurerSelectionParams.InsurerId == "1")
                    {
                        return GetRailRoadNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                    }
                    else {
                        return GetMedicareNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                    }                    
                // MH, I, N, F, C, M, H and P all produce the same private insurance result as the
                // default.
                case "MH":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "I":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "N":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "F":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "C":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "M":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "H":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "P":
                    return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "W":
                    return GetWorkmanCompNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                case "T":
                    return GetThirdPartyNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);
                // G is listed together with default, so both give the private insurance result.
                case "G":
                default:
                     return GetPrivateInsuranceNavigationParams(insurerSelectionParams.PatientId, insurerSelectionParams.InsurerId);  
            }
           
        }

        /// <summary>
        /// This builder and the next three return a fixed view name with the selected insurer ID
        /// under InsurerKey and never query the repository.
        /// </summary>
        private InsurerNavigationResult GetThirdPartyNavigationParams(string patientId, string insurerId)
        {
            return new InsurerNavigationResult
                {NavigationUri = "ThirdPartyLiabilityEditView", Key = InsurerKey, Value = insurerId};
        }
        
        private InsurerNavigationResult GetWorkmanCompNavigationParams(string patientId, string insurerId)
        {
            return new InsurerNavigationResult { NavigationUri = "WorkmansCompEditView", Key = InsurerKey, Value = insurerId };
        }


        private InsurerNavigationResult GetPrivateInsuranceNavigationParams(string patientId, string insurerId)
        {
            return new InsurerNavigationResult { NavigationUri = "PrivateInsuranceEditView", Key = InsurerKey, Value = insurerId };
        }


        private InsurerNavigationResult GetMedicaidNavigationParams(string patientId, string insurerId)
        {
            return new InsurerNavigationResult { NavigationUri = "MedicaidEditView", Key = InsurerKey, Value = insurerId };
        }


        /// <summary>
        /// If the patient has any rail road resource, active or not, it is opened by its ID.
        /// Otherwise the insurer ID is returned, together with a conflict pointer to the patient's
        /// Medicare resource when that resource is active.
        /// </summary>
        private InsurerNavigationResult GetRailRoadNavigationParams(string patientId, string insurerId)
        {
            var result = new InsurerNavigationResult { NavigationUri = "RailRoadEditView" };

            var patientRailResource = GetPatientsRailRoadResource(patientId);
            if (patientRailResource != null)
            {
                result.Key = InsuranceKey;
                // Remove keeps only the characters before the first colon, so a stored ID of
                // "123:45" becomes "123".
                result.Value = patientRailResource.ID.Remove(patientRailResource.ID.IndexOf(':'));
            }
            else
            {
                // Only an active Medicare record counts as a conflict. An inactive one leaves
                // every conflict field unset.
                var patientActiveRailResource = GetPatientsActiveMedicareResource(patientId);
                if (patientActiveRailResource != null)
                {
                    // The conflict fields name a second view that also applies. Key and Value
                    // below are still set to the insurer, so the main navigation goes ahead.
                    result.ConflictNavigationUri = "MedicareEditView";
                    result.ConflictKey = InsuranceKey;
                    result.ConflictValue = patientActiveRailResource.ID.Remove(patientActiveRailResource.ID.IndexOf(':'));
                }
                result.Key = InsurerKey;
                result.Value = insurerId;
            }
            return result;
        }


        /// <summary>
        /// Mirrors the rail road builder with the roles swapped. Any existing Medicare resource,
        /// active or not, wins, and otherwise an active rail road resource is reported as the
        /// conflict.
        /// </summary>
        private InsurerNavigationResult GetMedicareNavigationParams(string patientId, string insurerId)
        {
            var result = new InsurerNavigationResult();
            result.NavigationUri = "MedicareEditView";

            var patientMedicareResource = GetPatientsMedicareResource(patientId);
            if (patientMedicareResource != null)
            {
                result.Key = InsuranceKey;               
                result.Value = patientMedicareResource.ID.Remove(patientMedicareResource.ID.IndexOf(':'));
            }
            else
            {
                var patientActiveRailResource = GetPatientsActiveRailRoadResource(patientId);

                if (patientActiveRailResource != null)
                {
                    result.ConflictNavigationUri = "RailRoadEditView";
                    result.ConflictKey = InsuranceKey;
                    result.ConflictValue = patientActiveRailResource.ID.Remove(patientActiveRailResource.ID.IndexOf(':'));
                }
                result.Key = InsurerKey;
                result.Value = insurerId;
            }          
            return result;
        }

        private AlternateResource GetPatientsExistingThirdParty(string patientId, string insurerId)
        {
            long insuranceIdAsLong = long.Parse(insurerId);
            return repository.Query<AlternateResource>().SingleOrDefault(x => x.Patient == patientId && x.Insurer.ID == insuranceIdAsLong);
        }

        private AlternateResource GetPatientsExistingWorkmanComp(string patientId, string insurerId)
        {
            long insuranceIdAsLong = long.Parse(insurerId);
            return repository.Query<AlternateResource>().SingleOrDefault(x => x.Patient == patientId && x.Insurer.ID == insuranceIdAsLong);
        }

        private AlternateResource GetPatientsExistingPrivateInsurance(string patientId, string insurerId)
        {
            long insuranceIdAsLong = long.Parse(insurerId);
            return repository.Query<AlternateResource>().SingleOrDefault(x => x.Patient == patientId && x.Insurer.ID == insuranceIdAsLong);
        }

        private AlternateResource GetPatientsExistingMedicaid(string patientId, string insurerId)
        {
            long insuranceIdAsLong = long.Parse(insurerId);
            return repository.Query<AlternateResource>().SingleOrDefault(x => x.Patient == patientId && x.Insurer.ID == insuranceIdAsLong);
        }

        /// <summary>
        /// Returns the patient's MEDICARE resource only when its Active flag is set.
        /// SingleOrDefault expects at most one match and throws if the query finds more.
        /// </summary>
        private AlternateResource GetPatientsActiveMedicareResource(string patientId)
               {
                   var patientMedicareResource = repository.Query<AlternateResource>().SingleOrDefault(x => x.Patient == patientId && x.Type == "MEDICARE");

                   if (patientMedicareResource != null && patientMedicareResource.Active)
                   {
                       return patientMedicareResource;
                   }
                   else
                   {
                       return null;
                   }
               }

        /// <summary>
        /// Unlike the active lookup, this ignores the Active flag and accepts several MEDICARE
        /// rows.
        /// </summary>
        private AlternateResource GetPatientsMedicareResource(string patientId)
        {
            var medicareResources = repository.Query<AlternateResource>().Where(x => x.Patient == patientId && x.Type == "MEDICARE");

            // No ordering is applied, so with several matching rows the one returned is whichever
            // the data source yields first.
            if (medicareResources.Count() != 0)
            {
                //should only be one
                return medicareResources.ToList().FirstOrDefault();
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Rail road counterpart of the active Medicare lookup, matching the Type text "RAIL ROAD"
        /// exactly, including the space.
        /// </summary>
        private AlternateResource GetPatientsActiveRailRoadResource(string patientId)
        {
            var patientRailResource = repository.Query<AlternateResource>().SingleOrDefault(x => x.Patient == patientId && x.Type == "RAIL ROAD");

            if (patientRailResource != null && patientRailResource.Active)
            {
                return patientRailResource;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rail road counterpart of GetPatientsMedicareResource. It ignores Active and takes the
        /// first of possibly several rows.
        /// </summary>
        private AlternateResource GetPatientsRailRoadResource(string patientId)
        {
            var railResources = repository.Query<AlternateResource>().Where(x => x.Patient == patientId && x.Type == "RAIL ROAD");

            if (railResources.Count() != 0)
            {
                //should only be one
                return railResources.ToList().FirstOrDefault();
            }
            else
            {
                return null;
            }
        }
    }
}
