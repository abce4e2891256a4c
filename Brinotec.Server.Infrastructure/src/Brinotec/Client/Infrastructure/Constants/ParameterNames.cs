/*
 * Collects string constants in one static class so each value can be referenced by symbol instead
 * of repeated as a literal, grouped under headings such as Billing, Cashiering and Eligibility.
 * Every value is the text of its own field name except ReportNameText, and no two values are
 * equal. Because the fields are const, C# copies each value into every compiled reference, so a
 * changed value reaches another assembly only after that assembly is rebuilt.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    /// <summary>
    /// Being static, the class can't be instantiated or inherited; it serves only as a container
    /// for the constants.
    /// </summary>
    public static class ParameterNames
    {
        public const string ResourceGroupId = "ResourceGroupId";
        public const string ReportTitle = "ReportTitle";
        public const string ReportName = "ReportName";
		/// <summary>
		/// This is the only value not spelled like its field: it carries an rp prefix, which also
		/// keeps it distinct from the value of ReportName.
		/// </summary>
		public const string ReportNameText = "rpReportName";
		public const string ReportType = "ReportType";
		
		public const string LetterType = "LetterType";
        public const string IsAddGurantor = "IsAddGurantor";
        public const string PatientId = "PatientId";
        public const string PatientName = "PatientName";
        public const string PatientHrcn = "PatientHrcn";
        /// <summary>
        /// Close and Check are bare words with no Id or Name suffix, unlike most of the
        /// neighbouring values.
        /// </summary>
        public const string Close = "Close";
        public const string Check = "Check";

        public const string InsuranceId = "InsuranceId";
        /// <summary>
        /// InsuranceId, InsurerId and InsurerPatientId are separate values, so code matching on one
        /// text won't pick up the others.
        /// </summary>
        public const string InsurerId = "InsurerId";      
        public const string CaseId = "CaseId";
        public const string BenefitCasesAction = "BenefitCasesAction";
  
        public const string PatientUseCase = "PatientUseCase";
        public const string ConfigurationUseCase = "ConfigurationUseCase";

        public const string PriorAuthorizationId = "PriorAuthorizationId";
        public const string PriorAuthorizationAction = "PriorAuthorizationAction";

        public const string PolicyHolderId = "PolicyHolderId";
        public const string PolicyHolderName = "PolicyHolderName";

        public const string SchedulingReportName = "SchedulingReportName";

        public const string HospitalLocationId = "HospitalLocationId";
        public const string ResourceId = "ResourceId";

        public const string CoverageTypeId = "CoverageTypeId";
        public const string AccessTypeId = "AccessTypeId";
        public const string EmployerId = "EmployerId";
        public const string EligibilityModifierId = "EligibilityModifierId";
        public const string PatientApplicationTypeId = "PatientApplicationTypeId";

        public const string RoomBedId = "RoomBedId";

        public const string BulkRoomBeds = "BulkRoomBeds";

        public const string PrfAssignmentId = "PrfAssignmentId";

        public const string GroupInsuranceId = "GroupInsuranceId";
        public const string PrfLocalFlagId = "PrfLocalFlagId";
        public const string ChartDeficiencyId = "ChartDeficiencyId";

        //Billing
        public const string ClaimUseCase = "ClaimUseCase";
        public const string ClaimId = "ClaimId";

        //Cashiering
        public const string CashieringSessionId = "CashieringSessionId";
        public const string CashieringFacilityId = "CashieringFacilityId";
        public const string CashieringUser = "CashieringUser";
        public const string CashieringDate = "CashieringDate";
        public const string CashieringClosedDate = "CashieringClosedDate";
        /// <summary>
        /// Sits under the Cashiering heading yet, unlike the other values there, carries no
        /// Cashiering prefix.
        /// </summary>
        public const string ReturnUri = "ReturnUri";

        //Eligibility
        public const string InsurerPatientId = "InsurerPatientId";
        public const string PatientEligibilityLink = "PatientEligibilityLink";
        public const string PatientInsurerType = "PatientInsurerType";

        //Legal Names, Aliases, DocumentTypes, and Advance Directives
        public const string PatientLegalDocId = "PatientLegalDocId";
        public const string PatientLegalNameId = "PatientLegalNameId";
        public const string PatientAliasName = "PatientAliasName";
        public const string PatientAdvanceDirectiveId = "PatientAdvanceDirectiveId";

        //Cqm
        public const string ActivityGuid = "ActivityGuid";
        public const string MeasureId = "MeasureId";

        //Sogi - Sexual Orientation & Gender Identity
        public const string PatientPrefferedName = "PatientPrefferedName";
        public const string PatientPronounsId = "PatientPronounsId";
        public const string PatientLegalSexId = "PatientLegalSexId";
        public const string PatientGenderIdentityId = "PatientGenderIdentityId";
        public const string PatientSexualOrientationId = "PatientSexualOrientationId";
        /// <summary>
        /// Every other constant under the Sogi heading ends in Id or Name; this one does neither.
        /// </summary>
        public const string PatientAddSogi = "PatientAddSogi";
    }
}
