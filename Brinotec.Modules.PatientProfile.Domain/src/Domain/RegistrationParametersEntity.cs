/*
 * Holds one set of registration settings tied to a site location. Most members are boolean
 * switches for which fields, prompts and face-sheet items are shown, asked or printed. A few are
 * text values. The class has no behavior, so what each flag changes depends on the code that reads
 * it.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class RegistrationParametersEntity : Entity<long>
    {
        /// <summary>
        /// SiteName holds a LocationEntity rather than text, so it links these settings to a site
        /// record.
        /// </summary>
        public virtual LocationEntity SiteName { get; set; }
        public virtual bool TribalBloodQuantum { get; set; }
        public virtual bool TribalEnrollmentNumber  { get; set; }
        public virtual bool OtherNames  { get; set; }
        public virtual bool MedicaidData  { get; set; }
        public virtual bool PrivateInsuranceData  { get; set; }
        public virtual bool DisplayMigrantWorker  { get; set; }
        public virtual bool DisplayHomless  { get; set; }
        public virtual bool DisplayHouseholdNumberAndIncome  { get; set; }
        public virtual bool AskDirectionsToPatientsHome  { get; set; }
        public virtual bool AskForNextOfKin  { get; set; }
        public virtual bool AskForOtherTribes  { get; set; }
        public virtual bool AskForAdditionalRegInfo  { get; set; }
        public virtual bool DisplayEthnicity  { get; set; }
        public virtual bool InsurerSequencingRequired  { get; set; }
        public virtual bool LinkAobToRoiField  { get; set; }
        /// <summary>
        /// A free-text setting among the flags; this class does not check its format.
        /// </summary>
        public virtual string ExtraIdentifiersToScan  { get; set; }
        public virtual bool DeceasedPatientsInLookUps  { get; set; }
        public virtual bool LimitedDateOfBirthEditing  { get; set; }
        public virtual bool OfficialRegisteringFacility  { get; set; }
        public virtual bool UseEmbossedCardFormat  { get; set; }
        public virtual bool AskForTapeNumberOnExport  { get; set; }
        public virtual bool EligibilityUploadDirectory  { get; set; }
        public virtual bool PrintEthnicityOnFaceSheet  { get; set; }
        public virtual bool DisplayRaceOnFaceSheet  { get; set; }
        public virtual bool PrintAdditionalInfo  { get; set; }
        /// <summary>
        /// This count is stored as a string, so callers must parse it and check its range before
        /// using it as a number.
        /// </summary>
        public virtual string HowManyAdditionalInfoLines  { get; set; }
        public virtual bool PrintHistoricalAddressInfo  { get; set; }
        /// <summary>
        /// Also a string limit, so the same parsing and range checks fall to the caller.
        /// </summary>
        public virtual string HistoricalAddressFaceSheetDisplayLimit  { get; set; }
        public virtual bool PrintHouseholdNumberAndIncome  { get; set; }
        public virtual bool PrintValidationSatementOnFaceSheet  { get; set; }
        public virtual bool MedicaidNineMonthsOnFaceSheet  { get; set; }
        public virtual bool PrintLocationOfHome  { get; set; }
        /// <summary>
        /// This and the last two settings are strings rather than switches, so their allowed values
        /// are not enforced here.
        /// </summary>
        public virtual string SsnLetterAddressPosition  { get; set; }
        public virtual string NewEligBicRulesImplemented  { get; set; }
        public virtual string BicsPrintedAsRequested  { get; set; }
    }
}
