/*
 * Builds an X12 270 eligibility inquiry on top of the envelope that TransactionBuilder creates.
 * Build first lets the base class write the interchange, function group, ST and BHT, and the BHT
 * override captures the transaction so the later loop methods can attach to it. Requests are then
 * grouped by insurer, and each group gets one information source HL with one information receiver
 * HL beneath it, built from the first request's location. Each request whose patient has a
 * matching insured person adds a subscriber HL, or a subscriber and dependent HL pair, ending in
 * an EQ inquiry. HL ids come from the shared base counter, so they run in creation order across
 * the whole transaction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.ModuleService;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using OopFactory.X12.Parsing;
using OopFactory.X12.Parsing.Model;
using OopFactory.X12.Parsing.Model.Typed;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public class EligibilityBenefitsRequestBuilder : TransactionBuilder
    {
        /// <summary>
        /// Set by BuildBHT during base.Build, and every loop method below reads it, so they only
        /// work after that call.
        /// </summary>
        private Transaction transaction;
        private readonly IPatientAlternateResource patientAlternateResource;

        public EligibilityBenefitsRequestBuilder(IPatientAlternateResource patientAlternateResource)
        {
            this.patientAlternateResource = patientAlternateResource;
        }

        /// <summary>
        /// The base class writes this string into the function group header and into ST03.
        /// </summary>
        protected override string Version()
        {
            return "005010X203";
        }

        protected override string FunctionalIdCode()
        {
            return "HS";
        }

        protected override string TransactionSetIdCode()
        {
            return "270";
        }

        public override void Build(InterchangeReceiverEntity source,
                                   IList<EligibilityTransactionEntity> transactions,
                                   TransactionMode mode)
        {
            // Must run first: it resets the HL counter and, through BuildHeader, calls BuildBHT,
            // which sets the transaction field that the loops below use.
            base.Build(source, transactions, mode);

            // Grouping uses Insurer equality, so requests share a payer loop only when their
            // Insurer values compare equal.
            var insurerGroups = transactions.GroupBy(x => x.Insurer);

            // One location serves every insurer group. First throws on an empty list, and by then
            // the envelope has already been built.
            var location = transactions.First().Location;

            foreach (var insurerGroup in insurerGroups)
            {
                var insurer = insurerGroup.Key;

                // If the receiver lists no entry for this insurer, insurerTx is null and
                // BuildInformationSourceLevel throws when it reads ReceiverName.
                var insurerTx = source.InterchangeReceiverInsurances.FirstOrDefault(x => x.Insurer.ID == insurer.ID);

                var informationSourceLoop = BuildInformationSourceLevel(insurerTx);

                var informationReceiver = BuildInformationReceiverLevel(location, insurerGroup.Key.InsurerType,
                                                                        informationSourceLoop);

                // Every request in the group hangs under the same receiver HL.
                foreach (var request in insurerGroup)
                {
                    BuildSubscriberAndDependentLoop(request, insurer, informationReceiver);
                }
            }
        }

        /// <summary>
        /// Stores tx for the later loops, then writes BHT with element 1 as 0022, element 2 as 13,
        /// element 4 as yyyyMMdd and element 5 as HHmm, leaving element 3 unset. For example, 5
        /// March 2024 14:07 gives 20240305 and 1407.
        /// </summary>
        protected override void BuildBHT(DateTime dateTime, Transaction tx)
        {
            transaction = tx;
            var date = String.Format("{0:yyyyMMdd}", dateTime);

            var time = String.Format("{0:HHmm}", dateTime);

            var bht = transaction.AddSegment("BHT");
            bht.SetElement(1, "0022");
            bht.SetElement(2, "13");
            bht.SetElement(4, date);
            bht.SetElement(5, time);
        }


        /// <summary>
        /// Adds level code 20 with the child flag set. NM1 PR names the payer by ReceiverName,
        /// falls back to the insurer's name when that is null or empty, and identifies the payer by
        /// PayerId.
        /// </summary>
        private HierarchicalLoop BuildInformationSourceLevel(InterchangeReceiverInsuranceEntity insuranceEntity)
        {
            var hl = transaction.AddHLoop(GetLoopCount(), "20", true);

            var nm1 = hl.AddLoop(new TypedLoopNM1("PR"));
            nm1.NM102_EntityTypeQualifier = EntityTypeQualifier.NonPersonEntity;
            nm1.NM103_NameLastOrOrganizationName = !string.IsNullOrEmpty(insuranceEntity.ReceiverName)
                                                       ? insuranceEntity.ReceiverName
                                                       : insuranceEntity.Insurer.Name;
            nm1.NM108_IdCodeQualifier = "PI";
            nm1.NM109_IdCode = insuranceEntity.PayerId;

            return hl;
        }

        /// <summary>
        /// Adds level 21 under the source loop, and the NM1 identifier it writes depends on the
        /// insurer type.
        /// </summary>
        private HierarchicalLoop BuildInformationReceiverLevel(EligibilityLocationEntity location, InsurerType insurerType, HierarchicalLoop informationSource)
        {
            var hl = informationSource.AddHLoop(GetLoopCount(), "21", true);

            var nm1 = hl.AddLoop(new TypedLoopNM1("FA"));
            nm1.NM102_EntityTypeQualifier = EntityTypeQualifier.NonPersonEntity;
            nm1.NM103_NameLastOrOrganizationName = location.Name;

            // Complementary, NHIS and SHA insurers get qualifier XX with the location's Medicare
            // number, and Private gets PI with the federal tax number. Any other type throws.
            switch (insurerType.PatientInsurerType)
            {
                case PatientInsurerType.ComplementaryInsurer:
                case PatientInsurerType.NHIS:
                case PatientInsurerType.SHA:
                    nm1.NM108_IdCodeQualifier = "XX";
                    nm1.NM109_IdCode = location.MedicareNumber;
                    break;
                case PatientInsurerType.Private:
                    nm1.NM108_IdCodeQualifier = "PI";
                    nm1.NM109_IdCode = location.FederalTaxNumber;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return hl;
        }

        private void BuildSubscriberAndDependentLoop(EligibilityTransactionEntity request,
                                                     Insurer insurer,
                                                     HierarchicalLoop informationReceiver)
        {
            // Takes the first alternate resource for the patient whose insurer id matches. When
            // none matches, the request is skipped and no HL id is consumed.
            var person = patientAlternateResource.GetAlternateResources(request.Patient.Id, insurer.InsurerType.PatientInsurerType, true).FirstOrDefault(x => x.Insurer.ID == insurer.ID);

            if (person != null)
            {
                // A self relationship writes the patient as the subscriber. Otherwise a subscriber
                // HL with a dependent child is written.
                if (person.Relationship.IsSelf())
                {
                    var subscriberLoop = BuildPatientAsSubscriberLoop(request, person, informationReceiver);
                    BuildEligibilityInquiry(request, subscriberLoop);
                }
                else
                {
                    var dependentLoop = BuildPatientAsDependentLoop(request, person, informationReceiver);
                    BuildEligibilityInquiry(request, dependentLoop);
                }
            }
        }


        /// <summary>
        /// Adds a childless level 22 HL. The trace is the request id plus the location name cut to
        /// ten characters. SubscriberName fills both the last and first name, with the policy
        /// number as the member id and the birth date in DMG.
        /// </summary>
        private TypedLoopNM1 BuildPatientAsSubscriberLoop(EligibilityTransactionEntity request, InsuredPerson person, HierarchicalLoop informationReceiver)
        {
            var hl = informationReceiver.AddHLoop(GetLoopCount(), "22", false);

            var trn = hl.AddSegment("TRN");
            trn.SetElement(1, "1");
            trn.SetElement(2, request.Id.ToString(CultureInfo.InvariantCulture));
            trn.SetElement(3, GetTraceOriginatingId(request.Location.Name));


            var nm1 = hl.AddLoop(new TypedLoopNM1("IL"));
            nm1.NM102_EntityTypeQualifier = EntityTypeQualifier.Person;
            nm1.NM103_NameLastOrOrganizationName = person.SubscriberName;
            nm1.NM104_NameFirst = person.SubscriberName;
            nm1.NM108_IdCodeQualifier = "MI";
            nm1.NM109_IdCode = person.PolicyNumber;


            var dmg = nm1.AddSegment(new TypedSegmentDMG());
            dmg.DMG01_DateTimePeriodFormatQualifier = "D8";
            dmg.DMG02_DateOfBirth = person.DateofBirth;

            return nm1;
        }

        /// <summary>
        /// Adds level 22 flagged as having children, then level 23 under it. For example, with the
        /// counter at 2, the subscriber HL gets 3 and the dependent HL gets 4.
        /// </summary>
        private TypedLoopNM1 BuildPatientAsDependentLoop(EligibilityTransactionEntity request, InsuredPerson person, HierarchicalLoop informationReceiver)
        {
            var subscriberLoop = informationReceiver.AddHLoop(GetLoopCount(), "22", true);
            var hl = subscriberLoop.AddHLoop(GetLoopCount(), "23", false);

            // Here the trace goes on the dependent HL, not on the subscriber HL.
            var trn = hl.AddSegment("TRN");
            trn.SetElement(1, "1");
            trn.SetElement(2, request.Id.ToString(CultureInfo.InvariantCulture));

            // Prefers ShortName for the trace id when it is present, while the subscriber-only
            // path uses Name.
            var locationName = String.IsNullOrEmpty(request.Location.ShortName) ? request.Location.Name : request.Location.ShortName;
            trn.SetElement(3, GetTraceOriginatingId(locationName));

            // The subscriber NM1 carries only the policy number, and the patient's name and birth
            // date go on the dependent NM1.
            var subscriberNm1 = subscriberLoop.AddLoop(new TypedLoopNM1("IL"));
            subscriberNm1.NM102_EntityTypeQualifier = EntityTypeQualifier.Person;
            subscriberNm1.NM108_IdCodeQualifier = "MI";
            subscriberNm1.NM109_IdCode = person.PolicyNumber;

            var dependentNm1 = hl.AddLoop(new TypedLoopNM1("03"));
            dependentNm1.NM102_EntityTypeQualifier = EntityTypeQualifier.Person;
            dependentNm1.NM103_NameLastOrOrganizationName = person.Name;
            dependentNm1.NM104_NameFirst = person.Name;

            var dmg = dependentNm1.AddSegment(new TypedSegmentDMG());
            dmg.DMG01_DateTimePeriodFormatQualifier = "D8";
            dmg.DMG02_DateOfBirth = person.DateofBirth;

            return dependentNm1;
        }

        /// <summary>
        /// Adds a single EQ under the given NM1, carrying the request's service type code, or 30
        /// when that code is null or empty.
        /// </summary>
        private static void BuildEligibilityInquiry(EligibilityTransactionEntity request, TypedLoopNM1 loop)
        {
            //hardcoded at least one detail loop. 
            var eq = loop.AddLoop("EQ");
            eq.SetElement(1, ParseServiceTypeCode(request.ServiceType.Code));
        }

        /// <summary>
        /// Trims only names longer than ten characters, then cuts them to ten. For example, " North
        /// Clinic " (14) trims to "North Clinic" (12) and becomes "North Clin", while " Clinic "
        /// (8) keeps its spaces. A null name throws.
        /// </summary>
        private string GetTraceOriginatingId(string locationName)
        {
            if (locationName.Length > 10)
            {
                locationName = locationName.Trim();
                if (locationName.Length > 10)
                {
                    locationName = locationName.Substring(0, 10);
                }
            }
            return locationName;
        }

        private static string ParseServiceTypeCode(string serviceTypeCode)
        {
            if (string.IsNullOrEmpty(serviceTypeCode))
            {
                serviceTypeCode = "30";
            }
            return serviceTypeCode;
        }
    }
}
