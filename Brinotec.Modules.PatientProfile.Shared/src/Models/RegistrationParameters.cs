/*
 * Holds one site's registration switches as booleans, a few settings kept as strings, and the
 * site's list of mandatory fields. Each flag turns a question, display or face sheet print option
 * on or off by name; nothing here enforces them, so their effect lies in whatever reads this
 * record. HowManyAdditionalInfoLines, HistoricalAddressFaceSheetDisplayLimit,
 * SsnLetterAddressPosition, NewEligBicRulesImplemented and ExtraIdentifiersToScan are strings, so
 * any number or list they hold must be parsed by the reader.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The registration settings of one site, keyed by the site's id.
    /// </summary>
    public class RegistrationParameters : Model<string>
    {
        /// <summary>
        /// Starts empty, so a new parameter record lists no mandatory fields rather than null.
        /// </summary>
        private IList<MandatoryFieldsSite> mandatoryFieldsSite = new List<MandatoryFieldsSite>();

        public bool TribalBloodQuantum { get; set; }

        public bool TribalEnrollmentNumber { get; set; }

        public bool OtherNames { get; set; }

        public bool MedicaidData { get; set; }

        public bool PrivateInsuranceData { get; set; }

        public bool DisplayMigrantWorker { get; set; }

        public bool DisplayHomless { get; set; }

        public bool DisplayHouseholdNumberAndIncome { get; set; }

        public bool AskDirectionsToPatientsHome { get; set; }

        public bool AskForNextOfKin { get; set; }

        public bool AskForOtherTribes { get; set; }

        public bool AskForAdditionalRegInfo { get; set; }

        public bool DisplayEthnicity { get; set; }

        public bool InsurerSequencingRequired { get; set; }

        public bool LinkAobToRoiField { get; set; }

        public string ExtraIdentifiersToScan { get; set; }

        public bool DeceasedPatientsInLookUps { get; set; }

        public bool LimitedDateOfBirthEditing { get; set; }

        public bool OfficialRegisteringFacility { get; set; }

        public bool UseEmbossedCardFormat { get; set; }

        public bool AskForTapeNumberOnExport { get; set; }

        public bool EligibilityUploadDirectory { get; set; }

        public bool PrintEthnicityOnFaceSheet { get; set; }

        public bool DisplayRaceOnFaceSheet { get; set; }

        public bool PrintAdditionalInfo { get; set; }

        public string HowManyAdditionalInfoLines { get; set; }

        public bool PrintHistoricalAddressInfo { get; set; }

        public string HistoricalAddressFaceSheetDisplayLimit { get; set; }

        public bool PrintHouseholdNumberAndIncome { get; set; }

        public bool PrintValidationSatementOnFaceSheet { get; set; }

        public bool MedicaidNineMonthsOnFaceSheet { get; set; }

        public bool PrintLocationOfHome { get; set; }

        public string SsnLetterAddressPosition { get; set; }

        public string NewEligBicRulesImplemented { get; set; }

        public IList<MandatoryFieldsSite> MandatoryFieldsSite
        {
            get { return mandatoryFieldsSite; }
            set { mandatoryFieldsSite = value; }
        }
    }
}
