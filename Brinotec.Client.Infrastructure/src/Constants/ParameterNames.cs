/*
 * Holds string keys for parameters. Each value equals its member name, spelling included, except
 * ReportNameText. As const strings they are copied into referencing assemblies at compile time, so
 * a changed value takes effect only after those assemblies are rebuilt.
 */
namespace Brinotec.Client.Infrastructure.Constants
{
    public static class ParameterNames
    {
        public const string ResourceGroupId = "ResourceGroupId";
        public const string ReportTitle = "ReportTitle";
        public const string ReportName = "ReportName";
        /// <summary>
        /// ReportName's value is "ReportName" while this one is "rpReportName", so the two keys
        /// never collide.
        /// </summary>
        public const string ReportNameText = "rpReportName";
        public const string ReportType = "ReportType";
        public const string LetterType = "LetterType";
        public const string IsAddGurantor = "IsAddGurantor";

        public const string PatientId = "PatientId";
        public const string PatientName = "PatientName";
        public const string PatientHrcn = "PatientHrcn";
        public const string Close = "Close";
        public const string Check = "Check";

        public const string InsuranceId = "InsuranceId";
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

        public const string ClaimUseCase = "ClaimUseCase";
        public const string ClaimId = "ClaimId";

        /// <summary>
        /// The five cashiering keys share the Cashiering prefix and are distinct strings from one
        /// another.
        /// </summary>
        public const string CashieringSessionId = "CashieringSessionId";
        public const string CashieringFacilityId = "CashieringFacilityId";
        public const string CashieringUser = "CashieringUser";
        public const string CashieringDate = "CashieringDate";
        public const string CashieringClosedDate = "CashieringClosedDate";
        /// <summary>
        /// ReturnUri is the only key here whose name ends in Uri.
        /// </summary>
        public const string ReturnUri = "ReturnUri";

        /// <summary>
        /// Every key from here to the end starts with Patient or Insurer, except ActivityGuid and
        /// MeasureId.
        /// </summary>
        public const string InsurerPatientId = "InsurerPatientId";
        public const string PatientEligibilityLink = "PatientEligibilityLink";
        public const string PatientInsurerType = "PatientInsurerType";
        public const string PatientLegalDocId = "PatientLegalDocId";
        public const string PatientLegalNameId = "PatientLegalNameId";
        public const string PatientAliasName = "PatientAliasName";
        public const string PatientAdvanceDirectiveId = "PatientAdvanceDirectiveId";
        public const string ActivityGuid = "ActivityGuid";
        public const string MeasureId = "MeasureId";
        public const string PatientPrefferedName = "PatientPrefferedName";
        public const string PatientPronounsId = "PatientPronounsId";
        public const string PatientLegalSexId = "PatientLegalSexId";
        public const string PatientGenderIdentityId = "PatientGenderIdentityId";
        public const string PatientSexualOrientationId = "PatientSexualOrientationId";
        public const string PatientAddSogi = "PatientAddSogi";
    }
}
