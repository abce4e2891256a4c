/*
 * Answers eligibility questions for one patient at a time. The patient's alternate resources and
 * guarantors are held in lazily loaded lists, and Reset rebuilds them whenever a call names a
 * different patient id. IsEligible, GetActiveMedicare and PrivateInsuranceStartedBeforeAob share
 * this cache. IsDependant ignores it and queries the repository on each call. In most checks an
 * eligibility counts as current when it has no end date, or when its end date is after its start
 * date and after today.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Services
{
    public class PatientEligibilities : IPatientEligibilities
    {
        private readonly IQueryRepository repository;
        /// <summary>
        /// Lazily queried resources for the id in patient; replaced as a pair with gaurantors by
        /// Reset, so neither list is loaded until a method reads Value.
        /// </summary>
        private Lazy<List<AlternateResource>> insurers;
        private Lazy<List<Guarantor>> gaurantors;
        /// <summary>
        /// Id the two cached lists currently belong to; compared against each incoming patientId to
        /// decide whether Reset is needed.
        /// </summary>
        private long patient = 0;

        public PatientEligibilities(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public bool IsEligible(long patientId, string insurerType)
        {
            // Reloads only when the patient changes, so repeated calls for the same patient reuse
            // the lists already fetched.
            if (patientId != patient)
            {
                Reset(patientId);
            }

            // "GUARANTOR" is checked against guarantor records; every other value is matched
            // against the Type of the patient's alternate resources.
            if (insurerType == "GUARANTOR")
            {
                return this.CheckGuarantorEligible();
            }

            // A null or empty insurerType reaches CheckAnyEligible unfiltered and so matches every
            // cached resource.
            return this.CheckAnyEligible(insurerType);
        }

        public AlternateResource GetActiveMedicare(long patientId)
        {
            if (patientId != patient)
            {
                Reset(patientId);
            }

            // Returns the first active resource of either type in list order, or null when there
            // is none.
            return insurers.Value.FirstOrDefault(x => x.Active && (x.Type == "MEDICARE" || x.Type == "RAIL ROAD"));
        }

        private void Reset(long patientId)
        {
            patient = patientId;
            // The lambdas read the patient field when Value is first accessed, not when they are
            // created; setting the field before replacing both Lazies keeps them loading the same
            // patient. The id is compared as an invariant-culture string, e.g. 12345 becomes
            // "12345".
            gaurantors = new Lazy<List<Guarantor>>(() => repository.Query<Guarantor>().Where(x => x.GuarantorPatient.ID == patient.ToString(CultureInfo.InvariantCulture)).ToList());
            insurers = new Lazy<List<AlternateResource>>(() => repository.Query<AlternateResource>().Where(x => x.Patient == patient.ToString(CultureInfo.InvariantCulture)).ToList());
        }

        public bool IsDependant(long patientId)
        {
            // This local patient hides the field; it is the banner record, used only as an
            // existence check and for its DateOfBirth.
            var patient = this.repository.GetById<PatientBanner>(patientId.ToString(CultureInfo.InvariantCulture));
            if (patient != null)
            {
                var resourceIdListPolicy = new List<string>();

                this.repository
                    .Query<AlternateResource>()
                    .Where(x => x.Patient == patientId.ToString() && x.Type == "PRIVATE")
                    .ToList()
                    .ForEach(x =>
                    {
                        if (x.Eligibilities.Any(elig => elig.EndDate == null || (elig.EndDate > elig.StartDate && elig.EndDate > System.DateTime.Today)))
                        {
                            var newResourceId = x.ID;

                            // Each kept id is rewritten before lookup, e.g. "12-3:4" becomes
                            // "12||3:4" here and then "12||3" after cutting at the first colon.
                            if (newResourceId.Contains("-"))
                            {
                                newResourceId = newResourceId.Replace("-", "||");
                            }

                            if (newResourceId.Contains(":"))
                            {
                                resourceIdListPolicy.Add(newResourceId.Substring(0, newResourceId.IndexOf(":")));
                            }
                            else
                            {
                                resourceIdListPolicy.Add(newResourceId);
                            }
                        }
                        else if (x.Eligibilities.Any(elig => elig.EndDate != null && elig.StartDate != null && elig.EndDate > elig.StartDate && elig.EndDate > System.DateTime.Today))
                        {
                            var newResourceId = x.ID;

                            if (newResourceId.Contains("-"))
                            {
                                newResourceId = newResourceId.Replace("-", "||");
                            }

                            if (newResourceId.Contains(":"))
                            {
                                resourceIdListPolicy.Add(newResourceId.Substring(0, newResourceId.IndexOf(":")));
                            }
                            else
                            {
                                resourceIdListPolicy.Add(newResourceId);
                            }
                        }
                    });

                if (resourceIdListPolicy.Count > 0)
                {
                    // Fetches the private insurer records whose ID equals one of the rewritten
                    // resource ids.
                    var policies = this.repository.Query<PatientPrivateInsurer>().Where(x => resourceIdListPolicy.Contains(x.ID)).ToList();

                    bool isDependent = false;

                    // A policy marks the patient dependent when its relationship id is "18", or
                    // when it has a policy holder whose date of birth is missing or differs from
                    // the patient's; once true, later policies cannot reset it, and an empty
                    // result stays false.
                    policies.ForEach(ins =>
                    {
                        if (!isDependent && ins.RelationshipToInsured != null && ins.RelationshipToInsured.Id == "18")
                        {
                            isDependent = true;
                        }
                        else if (!isDependent && ins.PolicyHolder != null)
                        {
                            if (ins.PolicyHolder.DateOfBirth == null
                                || (ins.PolicyHolder.DateOfBirth != null && ins.PolicyHolder.DateOfBirth != patient.DateOfBirth))
                            {
                                isDependent = true;
                            }
                        }
                    });

                    return isDependent;
                }
            }

            // Reached when there is no banner for the id or no private resource with a current
            // eligibility.
            return false;
        }

        public bool PrivateInsuranceStartedBeforeAob(long patientId, DateTime aobDate)
        {
            if (patientId != patient)
            {
                Reset(patientId);
            }

            // Only active PRIVATE resources are considered; a null StartDate compares as false, so
            // such eligibilities never count as starting before aobDate.
            foreach (var insurer in insurers.Value.Where(x => x.Active && x.Type == "PRIVATE"))
            {
                if (insurer.Eligibilities.Any(x => x.StartDate <= aobDate))
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckGuarantorEligible()
        {
            if (this.gaurantors.Value != null && this.gaurantors.Value.Any())
            {
                foreach (var gaurantor in this.gaurantors.Value)
                {
                    if (gaurantor.Eligibilities != null && gaurantor.Eligibilities.Count > 0)
                    {
                        // Unlike CheckAnyEligible, both conditions are folded into one predicate,
                        // and the count check above skips guarantors without eligibilities.
                        if (gaurantor.Eligibilities.Any(x =>
                            (x.StartDate != null && x.EndDate != null && x.StartDate < x.EndDate && x.EndDate > System.DateTime.Today) || x.EndDate == null))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool CheckAnyEligible(string insurerType = null)
        {
            if (this.insurers.Value != null)
            {
                // Filters by exact Type; e.g. "MEDICARE" keeps only rows typed "MEDICARE", not
                // "RAIL ROAD".
                var insurerList = string.IsNullOrEmpty(insurerType) ? this.insurers.Value : this.insurers.Value.Where(x => x.Type == insurerType).ToList();
                foreach (var insurer in insurerList)
                {
                    // An open-ended eligibility makes the resource eligible regardless of its
                    // start date.
                    if (insurer.Eligibilities.Any(x => x.EndDate == null))
                    {
                        return true;
                    }

                    if (insurer.Eligibilities.Any(x => x.StartDate != null && x.EndDate != null && x.StartDate < x.EndDate && x.EndDate > System.DateTime.Today))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
