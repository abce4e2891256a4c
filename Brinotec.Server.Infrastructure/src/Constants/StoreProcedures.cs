/*
 * Collects the database procedure names that repository code calls, grouped by module comments
 * (AG, BDG, CORE, BSD). Names built from Prefix are joined at compile time, so
 * AgSPPatientFaceSheetQ is "BMW_BSF_SP.AG_GetPatientFaceSheetQ". The others carry their own full
 * "BMW." qualified name and ignore Prefix. Because these are const, their values are copied into
 * every assembly that uses them, so a change takes effect there only after that assembly is
 * rebuilt.
 */
namespace Brinotec.Infrastructure.Constants
{
    public class StoreProcedures
    {
        /// <summary>
        /// The default database namespace for all store procedures, package namespace will be attached to this
        /// </summary>
        public const string Prefix = "BMW_BSF_SP.";

        // AG
        public const string AgSPAssignTempHRNQ = "BMW.BMW_AG_SP_AssignTempHrnQ";
        /// <summary>
        /// Fully qualified names like this one are not affected by a change to Prefix.
        /// </summary>
        public const string AgSPCheckSensitivePatRecordAccessQ = "BMW.BMW_AG_SP_CheckSensitivePatientRecordAccessQ";
        public const string AgSPPatientFaceSheetQ = Prefix + "AG_GetPatientFaceSheetQ";
        public const string AgSPPatientRoutingSlipQ = Prefix + "AG_GetPatientRoutingSlipQ";
        public const string AgSPPatientRoutingSlipPrintQ = Prefix + "AG_GetPatientRoutingSlipReportQ";
        public const string AgSPPatientRegisterEventQ = "BMW.BMW_AG_SP_PatientRegisterEventQ";
        public const string AgSPPatientUpdateEventQ = "BMW.BMW_AG_SP_PatientUpdateEventQ";
        public const string AgSPPatientWellnessHandoutQ = Prefix + "AG_GetPatientWellnessHandoutQ";
        public const string AgSPSearchPatientQ = "BMW.BMW_AG_SP_SearchPatientQ";
        public const string AgSPTrackSensitivePatRecordAccessQ = "BMW.BMW_AG_SP_TrackSensitivePatientRecordAccessQ";
        public const string AgSPUpdatePatientGenderQ = Prefix + "AG_SetPatientGenderQ";
        public const string AgSPGetPatientASheetReportQ = Prefix + "AG_GetPatientASheetReportQ";
        public const string AgSPSetPatientLegalSexQ = Prefix + "AG_SetPatientLegalSexQ";
        public const string AgSPSetPatientGenderIdentityQ = Prefix + "AG_SetPatientGenderIdentityQ";
        public const string AgSPSetPatientSexualOrientationQ = Prefix + "AG_SetPatientSexualOrientationQ";

        // BDG
        public const string BdgSPCancelMovementQ = "BMW.BMW_BDG_SP_CancelMovementQ";
        /// <summary>
        /// In this group the movement, move and cancel entries are "BMW." qualified, while
        /// admission, transfer, discharge and the reports go through Prefix.
        /// </summary>
        public const string BdgSPEditMovementQ = "BMW.BMW_BDG_SP_EditMovementQ";
        public const string BdgSPSetPatientMovementDischargeQ = Prefix + "BDG_SetPatientMovementDischargeQ";
        /// <summary>
        /// These three incomplete-chart entries sit in the BDG group but name AG_ procedures, so
        /// the field's module and the database name's module differ.
        /// </summary>
        public const string BdgSPIncompleteChartStatisticsCountQ = Prefix + "AG_GetIncompleteChartStatisticsCountQ";
        public const string BdgSPIncompleteChartStatisticsQ = Prefix + "AG_GetIncompleteChartStatisticsQ";
        public const string BdgSPIncompleteChartStatisticsSumQ = Prefix + "AG_GetIncompleteChartStatisticsSumQ";
        public const string BdgSPMovePatientQ = "BMW.BMW_BDG_SP_MovePatientQ";
        public const string BdgSPRangeOfMonthCensusQ = Prefix + "BDG_GetRangeOfMonthCensusQ";
        public const string BdgSPGetAdsReportQ = Prefix + "Bdg_GetAdsReportQ";
        public const string BdgSetPatientAdmissionQ = Prefix + "BDG_SetPatientAdmissionQ";
        public const string BdgSetPatientTransferQ = Prefix + "BDG_SetPatientTransferQ";
        public const string BdgSetPatientSpecialtyTransferQ = Prefix + "BDG_SetPatientSpecialtyTransferQ";

        // CORE
        public const string CoreSetSessionVariablesQ = Prefix + "Core_SetSessionVariablesQ";

        // BSD
        public const string BsdxSPSchedulingAddHolidayQ = Prefix + "BSD_SetSchedulingAddHolidayQ";
        /// <summary>
        /// The two holiday entries use a Bsdx field prefix, while their procedures, like the rest
        /// of this group, are BSD_ names.
        /// </summary>
        public const string BsdxSPSchedulingRemoveHolidayQ = Prefix + "BSD_SetSchedulingRemoveHolidayQ";
        public const string BsdSPGetSchedulingAvailableSlotsQ = Prefix + "BSD_GetSchedulingAvailableSlotsQ";
        public const string BsdSPGetSchedulingAccessBlocksQ = Prefix + "BSD_GetSchedulingAccessBlocksQ";
        public const string BsdSPGetConfigAccessBlocksQ = Prefix + "BSD_GetConfigAccessBlocksQ";
    }
}
