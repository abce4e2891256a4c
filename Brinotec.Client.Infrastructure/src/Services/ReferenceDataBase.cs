/*
 * Supplies lookup lists as observables, each delivering whole lists of ReferenceData. Suffix and
 * TribeQuantum are fixed lists built in memory. Every other property passes a category key and the
 * literal "~all" to the imported IDataQueryService and returns its observable unchanged, so the
 * content, timing and errors of those lists come from that service. Nothing is cached here: each
 * property read builds new objects or makes a new service call, and DataQueryService has to be
 * composed before any service-backed property is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    /// <summary>
    /// No PartCreationPolicy is given, so whether importers share one instance is left to MEF's
    /// default policy and to each import.
    /// </summary>
    [Export]
    public class ReferenceDataBase
    {
        /// <summary>
        /// Filled in by MEF composition. Before that it is null, and reading any property except
        /// Suffix and TribeQuantum throws NullReferenceException.
        /// </summary>
        [Import]
        public IDataQueryService DataQueryService { get; set; }

        /// <summary>
        /// Built anew on every read, so two reads give separate ReferenceData instances. Reference
        /// comparison between their items fails, and a selection kept from one read is not found by
        /// reference in the next.
        /// </summary>
        public IObservable<IList<ReferenceData>> Suffix
        {
            // This getter only allocates and never touches DataQueryService, so it works before
            // composition.
            get
            {
                // Each suffix entry holds the same text in Id, Name and Code, with Inactive false.
                // Whichever of these a control displays or stores, the string is the same.
                var one = new ReferenceData()
                {
                    Id = "JR",
                    Name = "JR",
                    Code = "JR",
                    Inactive = false
                };
                var two = new ReferenceData()
                {
                    Id = "SR",
                    Name = "SR",
                    Code = "SR",
                    Inactive = false
                };
                var three = new ReferenceData()
                {
                    Id = "I",
                    Name = "I",
                    Code = "I",
                    Inactive = false
                };
                var four = new ReferenceData()
                {
                    Id = "II",
                    Name = "II",
                    Code = "II",
                    Inactive = false
                };
                var five = new ReferenceData()
                {
                    Id = "III",
                    Name = "III",
                    Code = "III",
                    Inactive = false
                };
                // The outer list holds exactly one element, the five-item inner list. ToObservable
                // therefore sends that inner list as a single notification and then completes, so
                // subscribers get all entries at once in the order JR, SR, I, II, III.
                List<List<ReferenceData>> list = new List<List<ReferenceData>>()
                {
                    new List<ReferenceData>() { one, two, three,four,five }
                };
                // The sequence is cold: each subscription enumerates the outer list again and
                // delivers the same inner list instance created by this read.
                return list.ToObservable();
            }
        }
        /// <summary>
        /// Built in memory on every read like Suffix, here with seven entries.
        /// </summary>
        public IObservable<IList<ReferenceData>> TribeQuantum
        {
            get
            {
                // The three fraction entries carry the same text in Id, Name and Code.
                var one = new ReferenceData()
                {
                    Id = "1/1",
                    Name = "1/1",
                    Code = "1/1",
                    Inactive = false
                };
                var two = new ReferenceData()
                {
                    Id = "1/4",
                    Name = "1/4",
                    Code = "1/4",
                    Inactive = false
                };
                var three = new ReferenceData()
                {
                    Id = "5/128",
                    Name = "5/128",
                    Code = "5/128",
                    Inactive = false
                };
                // From here on Name differs from Id and Code: F is shown as FULL, N as NONE, UNK
                // as UNKNOWN and UNS as UNSPECIFIED. A control that displays Name while storing
                // Code or Id therefore stores the short form.
                var four = new ReferenceData()
                {
                    Id = "F",
                    Name = "FULL",
                    Code = "F",
                    Inactive = false
                };
                var five = new ReferenceData()
                {
                    Id = "N",
                    Name = "NONE",
                    Code = "N",
                    Inactive = false
                };
                var six = new ReferenceData()
                {
                    Id = "UNK",
                    Name = "UNKNOWN",
                    Code = "UNK",
                    Inactive = false
                };
                var seven = new ReferenceData()
                {
                    Id = "UNS",
                    Name = "UNSPECIFIED",
                    Code = "UNS",
                    Inactive = false
                };
                // One notification carries all seven entries in declaration order: 1/1, 1/4,
                // 5/128, F, N, UNK, UNS.
                List<List<ReferenceData>> list = new List<List<ReferenceData>>()
                {
                    new List<ReferenceData>() { one, two, three,four,five,six,seven }
                };
                return list.ToObservable();
            }
        }

        /// <summary>
        /// Each service-backed property calls GetReferenceData on every read with its category key
        /// and "~all". The getter itself does not subscribe, so when data is fetched, whether it is
        /// cached and how failures surface depend on the service and on when callers subscribe.
        /// </summary>
        public IObservable<IList<ReferenceData>> State 
        { 
            // The category is chosen by the string literal, not by the property name, so renaming
            // the property leaves the requested key unchanged.
            get { return DataQueryService.GetReferenceData("State", "~all"); }
        }
        public IObservable<IList<ReferenceData>> PatientResidence
        {
            get { return DataQueryService.GetReferenceData("PatientResidence", "~all"); }
        }
        /// <summary>
        /// Sex, LegalSex and GenderIdentity request three separate keys, and none of these lists is
        /// derived from another here.
        /// </summary>
        public IObservable<IList<ReferenceData>> Sex
        {
            get { return DataQueryService.GetReferenceData("Sex", "~all"); }
        }
        /// <summary>
        /// This is distinct from HoldersEmploymentStatus further down, which passes its own key.
        /// </summary>
        public IObservable<IList<ReferenceData>> EmploymentStatus
        {
            get {  return DataQueryService.GetReferenceData("EmploymentStatus", "~all"); }
        }
        public IObservable<IList<ReferenceData>> MaritalStatus
        {
            get { return DataQueryService.GetReferenceData("MaritalStatus", "~all"); }
        }
        /// <summary>
        /// Race and Ethnicity are fetched as independent lists. RaceAndEthnicityCollectionMethod is
        /// a third key, not a combination of the two.
        /// </summary>
        public IObservable<IList<ReferenceData>> Race 
        {
            get { return DataQueryService.GetReferenceData("Race", "~all"); }
        }
        public IObservable<IList<ReferenceData>> Ethnicity
        {
            get { return DataQueryService.GetReferenceData("Ethnicity", "~all"); }
        }
        public IObservable<IList<ReferenceData>> Religion
        {
            get { return DataQueryService.GetReferenceData("Religion", "~all"); }
        }
        public IObservable<IList<ReferenceData>> ReasonForNoSSN
        {
            get { return DataQueryService.GetReferenceData("ReasonForNoSSN", "~all"); }
        }
        public IObservable<IList<ReferenceData>> PatientEligibility
        {
            get { return DataQueryService.GetReferenceData("PatientEligibility", "~all"); }
        }        
        public IObservable<IList<ReferenceData>> RaceAndEthnicityCollectionMethod
        {
            get { return DataQueryService.GetReferenceData("RaceAndEthnicityCollectionMethod", "~all"); }
        }    
        
        /// <summary>
        /// Beneficiary, RailroadBeneficiary and MedicareBeneficiary each ask the service for a
        /// different key.
        /// </summary>
        public IObservable<IList<ReferenceData>> Beneficiary
        {
            get { return DataQueryService.GetReferenceData("Beneficiary", "~all"); }
        }
        public IObservable<IList<ReferenceData>> AccessTheWebFrom
        {
            get { return DataQueryService.GetReferenceData("AccessTheWebFrom", "~all"); }
        }
        public IObservable<IList<ReferenceData>> Relationship
        {
            get { return DataQueryService.GetReferenceData("Relationship", "~all"); }
        }
        public IObservable<IList<ReferenceData>> VietnamServiceIndicated
        {
            get { return DataQueryService.GetReferenceData("VietnamServiceIndicated", "~all"); }
        }
        public IObservable<IList<ReferenceData>> BranchOfService
        {
            get { return DataQueryService.GetReferenceData("BranchOfService", "~all"); }
        }
        public IObservable<IList<ReferenceData>> Facility
        {
            get { return DataQueryService.GetReferenceData("Facility", "~all"); }
        }
        public IObservable<IList<ReferenceData>> RhiStatus
        {
            get { return DataQueryService.GetReferenceData("RhiStatus", "~all"); }
        }
          /// <summary>
          /// Homeless status and homeless type come from two separate keys, and no rule linking a
          /// chosen status to the allowed types is applied here.
          /// </summary>
          public IObservable<IList<ReferenceData>> HomelessStatus
        {
            get { return DataQueryService.GetReferenceData("HomelessStatus", "~all"); }
        }
        public IObservable<IList<ReferenceData>> HomelessType
        {
            get { return DataQueryService.GetReferenceData("HomelessType", "~all"); }
        }
        /// <summary>
        /// Migrant worker status and type likewise come from two unrelated calls.
        /// </summary>
        public IObservable<IList<ReferenceData>> MigrantWorkerStatus
        {
            get { return DataQueryService.GetReferenceData("MigrantWorkerStatus", "~all"); }
        }
        public IObservable<IList<ReferenceData>> MigrantWorkerType
        {
            get { return DataQueryService.GetReferenceData("MigrantWorkerType", "~all"); }
        }
        public IObservable<IList<ReferenceData>> GenderIdentity
        {
            get { return DataQueryService.GetReferenceData("GenderIdentity", "~all"); }
        }
        public IObservable<IList<ReferenceData>> LegalSex
        {
            get { return DataQueryService.GetReferenceData("LegalSex", "~all"); }
        }
        public IObservable<IList<ReferenceData>> SexualOrientation
        {
            get { return DataQueryService.GetReferenceData("SexualOrientation", "~all"); }
        }
        public IObservable<IList<ReferenceData>> Pronouns
        {
            get { return DataQueryService.GetReferenceData("Pronouns", "~all"); }
        }
        /// <summary>
        /// InterpreterRequired is served as a list of ReferenceData entries like any other key, not
        /// as a boolean.
        /// </summary>
        public IObservable<IList<ReferenceData>> InterpreterRequired
        {
            get { return DataQueryService.GetReferenceData("InterpreterRequired", "~all"); }
        }
        public IObservable<IList<ReferenceData>> EnglishProficiency
        {
            get { return DataQueryService.GetReferenceData("EnglishProficiency", "~all"); }
        }
        public IObservable<IList<ReferenceData>> EligibilityModifiers
        {
            get { return DataQueryService.GetReferenceData("EligibilityModifiers", "~all"); }
        }
        public IObservable<IList<ReferenceData>> HouseholdIncomePeriod
        {
            get { return DataQueryService.GetReferenceData("HouseholdIncomePeriod", "~all"); }
        }
        #region Billing Reference Data

        //Base Page Reference Data
        public IObservable<IList<ReferenceData>> SequenceCategory
        {
            // The billing group opened above this property runs to the outermost #endregion at the
            // end of the class. The waiting list, insurance, inpatient, exporter and utility
            // groups and ClaimPendingStatus all sit inside it.
            get { return DataQueryService.GetReferenceData("SequenceCategory", "~all"); }
        }
        public IObservable<IList<ReferenceData>> ClaimStatus
        {
            get { return DataQueryService.GetReferenceData("ClaimStatus", "~all"); }
        }
        //Medicare
        public IObservable<IList<ReferenceData>> RailroadPrefix
        {
            get { return DataQueryService.GetReferenceData("RailroadPrefix", "~all"); }
        }
        public IObservable<IList<ReferenceData>> RailroadBeneficiary
        {
            get { return DataQueryService.GetReferenceData("RailroadBeneficiary", "~all"); }
        }
        public IObservable<IList<ReferenceData>> HoldersEmploymentStatus
        {
            get { return DataQueryService.GetReferenceData("HoldersEmploymentStatus", "~all"); }
        }  
        /// <summary>
        /// Medicare suffixes come from the service under their own key, unlike Suffix above, which
        /// never reaches the service.
        /// </summary>
        public IObservable<IList<ReferenceData>> MedicareSuffix
        {
            get { return DataQueryService.GetReferenceData("MedicareSuffix", "~all"); }
        }       
        public IObservable<IList<ReferenceData>> MedicareBeneficiary
        {
            get { return DataQueryService.GetReferenceData("MedicareBeneficiary", "~all"); }
        }   
        public IObservable<IList<ReferenceData>> MedicareSecondaryReason
        {
            get { return DataQueryService.GetReferenceData("MedicareSecondaryReason", "~all"); }
        }
        //Insurance
        public IObservable<IList<ReferenceData>> PatientRecordDisposition
        {
            get { return DataQueryService.GetReferenceData("PatientRecordDisposition", "~all"); }
        }  
        /// <summary>
        /// SSNVerificationStatus and ReasonForNoSSN are separate keys, and neither list depends on
        /// the other here.
        /// </summary>
        public IObservable<IList<ReferenceData>> SSNVerificationStatus
        {
            get { return DataQueryService.GetReferenceData("SSNVerificationStatus", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> PreferredReminderMethod
        {
            get { return DataQueryService.GetReferenceData("PreferredReminderMethod", "~all"); }
        }  
        //UM Page Reference Data
        public IObservable<IList<ReferenceData>> CaseType
        {
            get { return DataQueryService.GetReferenceData("CaseType", "~all"); }
        }
        /// <summary>
        /// The key is only Status. The result is whatever the service holds under that exact key,
        /// separate from every other status key in this class.
        /// </summary>
        public IObservable<IList<ReferenceData>> Status
        {
            get { return DataQueryService.GetReferenceData("Status", "~all"); }
        }
        public IObservable<IList<ReferenceData>> PatientApplicationType
        {
            get { return DataQueryService.GetReferenceData("PatientApplicationType", "~all"); }
        }
        public IObservable<IList<ReferenceData>> OverallStatusOfApplication
        {
            get { return DataQueryService.GetReferenceData("OverallStatusOfApplication", "~all"); }
        }
        public IObservable<IList<ReferenceData>> ApplicationSubmittedVia
        {
            get { return DataQueryService.GetReferenceData("ApplicationSubmittedVia", "~all"); }
        }
        /// <summary>
        /// AuthorizationType, AuthorizationStatus and the inpatient AuthorizationDateBedType are
        /// three separate keys.
        /// </summary>
        public IObservable<IList<ReferenceData>> AuthorizationType
        {
            get { return DataQueryService.GetReferenceData("AuthorizationType", "~all"); }
        }
        public IObservable<IList<ReferenceData>> AuthorizationStatus
        {
            get { return DataQueryService.GetReferenceData("AuthorizationStatus", "~all"); }
        }
        public IObservable<IList<ReferenceData>> ServiceCategory
        {
            get { return DataQueryService.GetReferenceData("ServiceCategory", "~all"); }
        }
        #region Waiting List Criteria
        /// <summary>
        /// Waiting list group: each property here passes its own name as the key.
        /// </summary>
        public IObservable<IList<ReferenceData>> WaitingListReason
        {
            get { return DataQueryService.GetReferenceData("WaitingListReason", "~all"); }
        }        
        public IObservable<IList<ReferenceData>> WaitingListPriority
        {
            get { return DataQueryService.GetReferenceData("WaitingListPriority", "~all"); }
        }
        public IObservable<IList<ReferenceData>> CancellationReasonTypes
        {
            get { return DataQueryService.GetReferenceData("CancellationReasonTypes", "~all"); }
        }
        public IObservable<IList<ReferenceData>> ClinicStop
        {
            get { return DataQueryService.GetReferenceData("ClinicStop", "~all"); }
        }
        public IObservable<IList<ReferenceData>> DisplayIncrementsPerHour 
        { 
            get { return DataQueryService.GetReferenceData("DisplayIncrementsPerHour", "~all"); } 
        }
        public IObservable<IList<ReferenceData>> HospitalLocationService
        {
            get { return DataQueryService.GetReferenceData("HospitalLocationService", "~all"); }
        }
        public IObservable<IList<ReferenceData>> OverbookLevel
        {
            get { return DataQueryService.GetReferenceData("OverbookLevel", "~all"); }
        }
        #endregion
        #region Insurance
        /// <summary>
        /// Property name and key differ here: InsuranceStatus asks for InsurerStatus, just as
        /// InsuranceType and InsuranceScreenDisplay ask for InsurerType and InsurerScreenDisplay.
        /// TypeOfInsurer passes its own name, so keep each literal matched to the service's key
        /// rather than to the property name.
        /// </summary>
        public IObservable<IList<ReferenceData>> InsuranceStatus
        {
            get { return DataQueryService.GetReferenceData("InsurerStatus", "~all"); }
        }
        public IObservable<IList<ReferenceData>> InsuranceType
        {
            // Passes InsurerType, not the property name.
            get { return DataQueryService.GetReferenceData("InsurerType", "~all"); }
        }
        public IObservable<IList<ReferenceData>> TypeOfInsurer
        {
            get { return DataQueryService.GetReferenceData("TypeOfInsurer", "~all"); }
        }        
        public IObservable<IList<ReferenceData>> InsuranceScreenDisplay
        {
            // Passes InsurerScreenDisplay; the Insurance prefix of the property is not part of the
            // key.
            get { return DataQueryService.GetReferenceData("InsurerScreenDisplay", "~all"); }
        }
        public IObservable<IList<ReferenceData>> RxBillingStatus
        {
            get { return DataQueryService.GetReferenceData("RxBillingStatus", "~all"); }
        }
        public IObservable<IList<ReferenceData>> CoveragePlanType
        {
            get { return DataQueryService.GetReferenceData("CoveragePlanType", "~all"); }
        }       
        /// <summary>
        /// ClinicServiceCategory and ServiceCategory are separate keys with separate lists.
        /// </summary>
        public IObservable<IList<ReferenceData>> ClinicServiceCategory
        {
            get { return DataQueryService.GetReferenceData("ClinicServiceCategory", "~all"); }
        } 
        #endregion
        #region Inpatient
        //A sheet
        public IObservable<IList<ReferenceData>> EntitledToMedicareBasedOn
        {
            // Inpatient group: each property is a separate service key, and in this group the keys
            // match the property names exactly.
            get { return DataQueryService.GetReferenceData("EntitledToMedicareBasedOn", "~all"); }
        }   
        public IObservable<IList<ReferenceData>> EligibilityServiceType
        {
            get { return DataQueryService.GetReferenceData("EligibilityServiceType", "~all"); }
        }
        public IObservable<IList<ReferenceData>> AdmissionSource
        {
            get { return DataQueryService.GetReferenceData("AdmissionSource", "~all"); }
        }
        public IObservable<IList<ReferenceData>> PatientMovementAdmissionType
        {
            get { return DataQueryService.GetReferenceData("PatientMovementAdmissionType", "~all"); }
        }
        public IObservable<IList<ReferenceData>> WardLocationNursingService
        {
            get { return DataQueryService.GetReferenceData("WardLocationNursingService", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> AuthorizationDateBedType
        {
            get { return DataQueryService.GetReferenceData("AuthorizationDateBedType", "~all"); }
        }  
        /// <summary>
        /// SeriouslyIll also comes back as a list of entries rather than a flag.
        /// </summary>
        public IObservable<IList<ReferenceData>> SeriouslyIll
        {
            get { return DataQueryService.GetReferenceData("SeriouslyIll", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> RoomBedDescription
        {
            get { return DataQueryService.GetReferenceData("RoomBedDescription", "~all"); }
        }   
        public IObservable<IList<ReferenceData>> FinalASheetDefault
        {
            get { return DataQueryService.GetReferenceData("FinalASheetDefault", "~all"); }
        }  
        //B Sheet
        public IObservable<IList<ReferenceData>> Condition
        {
            // Condition is the only property under the B sheet comment, and it is fetched the same
            // way as the A sheet lists.
            get { return DataQueryService.GetReferenceData("Condition", "~all"); }
        }  
        #endregion
        #region Exporter
        /// <summary>
        /// Exporter group: every property here passes its own name as the key, with no renaming.
        /// </summary>
        public IObservable<IList<ReferenceData>> ClaimDataProviderType
        {
            get { return DataQueryService.GetReferenceData("ClaimDataProviderType", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> ProviderBillableUnbillable
        {
            get { return DataQueryService.GetReferenceData("ProviderBillableUnbillable", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> AdaCodeExceptions
        {
            get { return DataQueryService.GetReferenceData("AdaCodeExceptions", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> DentalOperativeExceptions
        {
            get { return DataQueryService.GetReferenceData("DentalOperativeExceptions", "~all"); }
        }
        public IObservable<IList<ReferenceData>> ProviderUnbillableDentalCategory
        {
            get { return DataQueryService.GetReferenceData("ProviderUnbillableDentalCategory", "~all"); }
        }   
        public IObservable<IList<ReferenceData>> PrfType
        {
            get { return DataQueryService.GetReferenceData("PrfType", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> ChartDeficiencyGrouping
        {
            get { return DataQueryService.GetReferenceData("ChartDeficiencyGrouping", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> DentalToothSystem
        {
            get { return DataQueryService.GetReferenceData("DentalToothSystem", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> DentalAreaOfOralActivity
        {
            get { return DataQueryService.GetReferenceData("DentalAreaOfOralActivity", "~all"); }
        }  
        public IObservable<IList<ReferenceData>> AccidentType
        {
            get { return DataQueryService.GetReferenceData("AccidentType", "~all"); }
        }   
        public IObservable<IList<ReferenceData>> PresentOnAdmissionIndicator
        {
            get { return DataQueryService.GetReferenceData("PresentOnAdmissionIndicator", "~all"); }
        }
        #endregion        
        #region Utilities

        /// <summary>
        /// Entries come back in whatever order the service delivers them; no list in this class is
        /// sorted or filtered.
        /// </summary>
        public IObservable<IList<ReferenceData>> ClaimVisitType
        {
            get { return DataQueryService.GetReferenceData("ClaimVisitType", "~all"); }
        }

        public IObservable<IList<ReferenceData>> ExportType
        {
            get { return DataQueryService.GetReferenceData("ExportType", "~all"); }
        }
        

        #endregion
        
        /// <summary>
        /// ClaimPendingStatus is a key of its own, separate from ClaimStatus. It sits after the
        /// utilities group but still inside the billing group.
        /// </summary>
        public IObservable<IList<ReferenceData>> ClaimPendingStatus
        {
            get { return DataQueryService.GetReferenceData("ClaimPendingStatus", "~all"); }
        }

        #endregion

    }
}
