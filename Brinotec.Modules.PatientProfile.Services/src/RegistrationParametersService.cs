/*
 * Supplies registration settings in two ways: a fixed set of defaults built in code, and a
 * per-site set read from the query repository by site id. The two paths are independent, and only
 * the site lookup uses the injected repository.
 */
namespace Brinotec.Modules.PatientProfile.Services
{
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.PatientProfile.Models;

    using System.Collections.Generic;

    public class RegistrationParametersService : IRegistrationParametersService
    {
        private readonly IQueryRepository repository;

        public RegistrationParametersService(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Builds a new object on every call, so a caller that edits the returned settings does not
        /// change the defaults handed out later.
        /// </summary>
        public RegistrationParameters DefaultParameters()
        {
            // Most settings are on/off flags, but a few are kept as strings exactly as written.
            // MandatoryFieldsSite starts as an empty list rather than null, so the defaults carry
            // no site-specific mandatory fields.
            return new RegistrationParameters
            {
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
                SsnLetterAddressPosition = "10:66",
                MandatoryFieldsSite = new List<MandatoryFieldsSite>()
            };
        }

        /// <summary>
        /// The site id goes to the repository unchanged as the key, and this method never falls
        /// back to the defaults.
        /// </summary>
        public RegistrationParameters ParametersForInstitution(string siteId)
        {
            return this.repository.GetById<RegistrationParameters>(siteId);
        }
    }
}
