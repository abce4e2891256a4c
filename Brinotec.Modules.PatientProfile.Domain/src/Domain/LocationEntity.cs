/*
 * Represents a site whose registration parameters live in a separate entity. The site starts with
 * no parameters. SetDefaultParameters fills them in by building a complete new parameter set that
 * points back to this site. Callers decide when to call it, and every call throws away whatever
 * set was there before.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// A site, holding its registration parameters.
    /// </summary>
    public class LocationEntity : AggregateRoot<long>
    {
        /// <summary>
        /// Null until SetDefaultParameters runs or a caller assigns it, so readers must allow for a
        /// site with no parameters.
        /// </summary>
        public virtual RegistrationParametersEntity Parameters { get; set; }

        /// <summary>
        /// Gives the site the default registration parameters, those of RegistrationParametersService.
        /// </summary>
        public virtual void SetDefaultParameters()
        {
            // Every call builds a new object rather than resetting fields, so any earlier
            // parameters and their customised values are dropped. SiteName = this links the new
            // set back to this site. The string settings are stored exactly as written, with no
            // parsing here.
            Parameters = new RegistrationParametersEntity
            {
                SiteName = this,
                TribalBloodQuantum = true,
                TribalEnrollmentNumber = true,
                OtherNames = false,
                MedicaidData = true,
                PrivateInsuranceData = true,
                DisplayMigrantWorker = true,
                DisplayHomless = true,
                DisplayHouseholdNumberAndIncome = false,
                AskDirectionsToPatientsHome = false,
                AskForNextOfKin = true,
                AskForOtherTribes = true,
                AskForAdditionalRegInfo = true,
                DisplayEthnicity = true,
                InsurerSequencingRequired = false,
                LinkAobToRoiField = false,
                ExtraIdentifiersToScan = "N",
                DeceasedPatientsInLookUps = false,
                LimitedDateOfBirthEditing = true,
                OfficialRegisteringFacility = true,
                UseEmbossedCardFormat = false,
                AskForTapeNumberOnExport = false,
                EligibilityUploadDirectory = false,
                PrintEthnicityOnFaceSheet = true,
                DisplayRaceOnFaceSheet = true,
                PrintAdditionalInfo = true,
                HowManyAdditionalInfoLines = "L5",
                PrintHistoricalAddressInfo = true,
                HistoricalAddressFaceSheetDisplayLimit = "1",
                PrintHouseholdNumberAndIncome = false,
                PrintValidationSatementOnFaceSheet = false,
                MedicaidNineMonthsOnFaceSheet = false,
                PrintLocationOfHome = false,
                SsnLetterAddressPosition = "10:66"
            };
        }
    }
}
