/*
 * Runs the ADT module's FluentValidation validators directly on view models whose properties are
 * set by hand, and checks which properties fail and with what messages. Failed reduces a result to
 * distinct property names in sorted order, so the expected arrays are written sorted whatever
 * order the rules run in. Messages keeps every message in the validator's order. Most tests fill a
 * view model step by step and recheck after each change, so each step shows which single value
 * turns a rule on or off. One test switches the thread culture to day-first and restores it in
 * finally.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Validators;
using Brinotec.Modules.Adt.ViewModels;
using FluentValidation;
using Xunit;

namespace Brinotec.Modules.Adt.Client.Tests
{
    /// <summary>
    /// The module's validators, called as the screens call them; the view models only carry the
    /// values (their own Validate needs the WPF dispatcher once it finds an error).
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// Read once when the class is first used and shared by every test that works with relative
        /// dates.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Validates through the non-generic IValidator, so the view model goes in as object.
        /// Distinct folds two failing rules on one property into a single name, and OrderBy makes
        /// the result independent of rule order.
        /// </summary>
        private static string[] Failed<T>(IValidator validator, T viewModel)
        {
            return validator.Validate(viewModel).Errors.Select(e => e.PropertyName).Distinct().OrderBy(p => p).ToArray();
        }

        /// <summary>
        /// Unlike Failed, nothing is merged or sorted, so tests comparing the whole array also pin
        /// the rule order and the count of failures.
        /// </summary>
        private static string[] Messages<T>(IValidator validator, T viewModel)
        {
            return validator.Validate(viewModel).Errors.Select(e => e.ErrorMessage).ToArray();
        }

        [Fact]
        public void AdmissionNeedsEveryAdmissionFieldAndADateUpToToday()
        {
            var vm = new AdmitPatientViewModel();
            // An empty admit view model fails on nine required properties; Datetime is not among
            // them, so its initial value passes.
            Assert.Equal(new[] { "AdmissionSourceUb04Id", "AdmissionTypeUb04Id", "AdmittingProvider", "AttendingPhysician", "FacilityMovementTypeId", "Patient", "SelectedFacilityTreatingSpecialty", "ShortDiagnosis", "WardLocationId" },
                Failed(new AdmitPatientViewModelValidator(), vm));
            Assert.Contains("Patient is required.", Messages(new AdmitPatientViewModelValidator(), vm));

            // Filling every required property clears all failures, so none of the nine rules needs
            // more than a value.
            vm.Patient = new PatientBanner { ID = "101" };
            vm.AdmissionTypeUb04Id = "1";
            vm.AdmissionSourceUb04Id = "1";
            vm.FacilityMovementTypeId = 1;
            vm.ShortDiagnosis = "FLU";
            vm.WardLocationId = 101;
            vm.SelectedFacilityTreatingSpecialty = new FacilityTreatingSpecialty { ID = "101" };
            vm.AdmittingProvider = new Person { Id = "1" };
            vm.AttendingPhysician = new Person { Id = "1" };
            Assert.Empty(Failed(new AdmitPatientViewModelValidator(), vm));

            // A two-character diagnosis fails where the three-character FLU passed.
            vm.ShortDiagnosis = "FL";
            // Tomorrow fails the date rule, which is reported under the nested name Datetime.Date.
            vm.Datetime = Today.AddDays(1);
            Assert.Equal(new[] { "Datetime.Date", "ShortDiagnosis" }, Failed(new AdmitPatientViewModelValidator(), vm));
            // The message embeds today's date through ToShortDateString, which follows the current
            // culture, so the expected text is built the same way.
            Assert.Contains("Admission Datetime must be earlier than or equal to " + Today.ToShortDateString() + ".", Messages(new AdmitPatientViewModelValidator(), vm));
        }

        [Fact]
        public void DischargeAsksForTheTransferFacilityOnlyForATransferOut()
        {
            // FacilityMovementTypeId is a string here, unlike the long on the admit view model.
            var vm = new DischargePatientViewModel { Patient = new PatientBanner { ID = "101" }, FacilityMovementTypeId = "3", DischargeStatusId = 1 };
            // A movement type whose MAS type is TransferOut turns ShowTransferTextBox on, and the
            // validator then requires a transfer facility.
            vm.SelectedFacilityMovementType = new FacilityMovementType { ID = 18, MovementType = new MasMovementType { ID = MasMovementType.TransferOut } };
            Assert.True(vm.ShowTransferTextBox);
            Assert.Equal(new[] { "SelectedTransferFacility" }, Failed(new DischargePatientViewModelValidator(), vm));

            vm.SelectedTransferFacility = new TransferFacility { ID = 101 };
            Assert.Empty(Failed(new DischargePatientViewModelValidator(), vm));

            // A MAS type other than TransferOut hides the box, and a null transfer facility is
            // then accepted.
            vm.SelectedFacilityMovementType = new FacilityMovementType { ID = 16, MovementType = new MasMovementType { ID = 16 } };
            vm.SelectedTransferFacility = null;
            Assert.False(vm.ShowTransferTextBox);
            Assert.Empty(Failed(new DischargePatientViewModelValidator(), vm));
        }

        [Fact]
        public void WardTransferNeedsASpecialtyAndAttendingOnlyWhenTheSpecialtyChangesWithIt()
        {
            var vm = new TransferWardViewModel { Patient = new PatientBanner { ID = "101" } };
            // With only the patient set, the ward is the one required value.
            Assert.Equal(new[] { "WardLocationId" }, Failed(new TransferWardViewModelValidator(), vm));
            vm.WardLocationId = 102;
            Assert.Empty(Failed(new TransferWardViewModelValidator(), vm));
            // AddFacilityTreatingSpecialty makes both the specialty and the attending physician
            // required.
            vm.AddFacilityTreatingSpecialty = true;
            Assert.Equal(new[] { "AttendingPhysician", "SelectedFacilityTreatingSpecialty" }, Failed(new TransferWardViewModelValidator(), vm));
            vm.SelectedFacilityTreatingSpecialty = new FacilityTreatingSpecialty { ID = "101" };
            vm.AttendingPhysician = new Person { Id = "1" };
            Assert.Empty(Failed(new TransferWardViewModelValidator(), vm));
        }

        [Fact]
        public void TransfersNeedTheirTargetAndADateUpToToday()
        {
            var specialty = new TransferSpecialtyViewModel { Patient = new PatientBanner { ID = "101" }, AttendingPhysician = new Person { Id = "1" } };
            Assert.Equal(new[] { "SelectedFacilityTreatingSpecialty" }, Failed(new TransferSpecialtyViewModelValidator(), specialty));
            specialty.SelectedFacilityTreatingSpecialty = new FacilityTreatingSpecialty { ID = "101" };
            // The earliest accepted transfer date lies after this day, so the day itself is
            // refused.
            specialty.Datetime = new DateTime(1870, 12, 31);
            // Exactly one message comes back, so no other rule fails for this view model.
            Assert.Equal(new[] { "Transfer Datetime must be later than 12/31/1870." }, Messages(new TransferSpecialtyViewModelValidator(), specialty));

            var provider = new TransferProviderViewModel { Patient = new PatientBanner { ID = "101" } };
            // A provider transfer with only the patient set fails on the attending physician
            // alone.
            Assert.Equal(new[] { "AttendingPhysician" }, Failed(new TransferProviderViewModelValidator(), provider));

            var bed = new TransferBedViewModel { Patient = new PatientBanner { ID = "101" } };
            // A bed transfer needs RoomBedId, which is a string.
            Assert.Equal(new[] { "RoomBedId" }, Failed(new TransferBedViewModelValidator(), bed));
            bed.RoomBedId = "104";
            Assert.Empty(Failed(new TransferBedViewModelValidator(), bed));
        }

        [Fact]
        public void AdmissionDetailKeepsTheDischargeAfterTheAdmissionAndTheLastProviderChange()
        {
            // A valid stay admitted five days ago, with its last provider or specialty change two
            // days ago and no discharge yet.
            var vm = new PatientAdmissionDetailViewModel
            {
                AdmissionDateTime = Today.AddDays(-5),
                AdmissionTypeUb04Id = "1",
                AdmissionSourceUb04Id = "1",
                FacilityMovementTypeId = 1,
                SelectedAddWard = new Ward { ID = 101 },
                ShortDiagnosis = "FLU",
                SelectedFacilityTreatingSpecialty = new FacilityTreatingSpecialty { ID = "101" },
                SelectedAdmittingProvider = new Person { Id = "1" },
                SelectedAttendingProvider = new Person { Id = "1" },
                LastProviderSpecialtyChangeDateTime = Today.AddDays(-2)
            };
            Assert.Empty(Failed(new PatientAdmissionDetailViewModelValidator(), vm));

            // A discharge before the admission is refused with a single message.
            vm.DischargeDatetime = Today.AddDays(-6);
            Assert.Equal(new[] { "Discharge Date should be greater than Admission Date" }, Messages(new PatientAdmissionDetailViewModelValidator(), vm));
            // Three days ago is after the admission but before the change two days ago, so only
            // the second date rule fires.
            vm.DischargeDatetime = Today.AddDays(-3);
            Assert.Equal(new[] { "Discharge Date should be greater than the last Provider/Specialy change date" }, Messages(new PatientAdmissionDetailViewModelValidator(), vm));
            // Yesterday is after both dates and passes.
            vm.DischargeDatetime = Today.AddDays(-1);
            Assert.Empty(Failed(new PatientAdmissionDetailViewModelValidator(), vm));

            // A two-character referring provider fails, and the TransferOut discharge type
            // requires a transfer facility that is not set.
            vm.ReferringProvider = "DR";
            vm.SelectedDischargeMovementType = new FacilityMovementType { ID = 18, MovementType = new MasMovementType { ID = MasMovementType.TransferOut } };
            Assert.Equal(new[] { "ReferringProvider", "SelectedTransferFacility" }, Failed(new PatientAdmissionDetailViewModelValidator(), vm));
        }

        [Fact]
        public void RoomBedNamesAreRoomDashBedAndBulkRangesRunUpwards()
        {
            // A name without a dash fails.
            var bed = new RoombedConfigurationEditViewModel { Name = "D101", DescriptionId = "1" };
            Assert.Equal(new[] { "Name" }, Failed(new RoombedConfigurationEditViewModelValidator(), bed));
            // A dash with nothing after it also fails.
            bed.Name = "D101-";
            Assert.Equal(new[] { "Name" }, Failed(new RoombedConfigurationEditViewModelValidator(), bed));
            // A name with a second dash part passes, since BedPhone is the only failure left.
            bed.Name = "D101-A-6";
            // Two characters fall short of the four-to-eight range the message states.
            bed.BedPhone = "12";
            Assert.Equal(new[] { "BedPhone" }, Failed(new RoombedConfigurationEditViewModelValidator(), bed));
            Assert.Equal(new[] { "Bed Phone must have between 4 and 8 characters." }, Messages(new RoombedConfigurationEditViewModelValidator(), bed));
            // A null phone is not checked.
            bed.BedPhone = null;
            Assert.Empty(Failed(new RoombedConfigurationEditViewModelValidator(), bed));

            // A start above the end is reported on both range properties.
            var bulk = new RoombedConfigurationBulkBedsViewModel { RoomNumberStart = 6, RoomNumberEnd = 5, DescriptionId = "1", SuffixString = "A,B" };
            Assert.Equal(new[] { "RoomNumberEnd", "RoomNumberStart" }, Failed(new RoombedConfigurationBulkBedsViewModelValidator(), bulk));
            Assert.Contains("Starting Room Number must be less than or equal to Ending Room Number.", Messages(new RoombedConfigurationBulkBedsViewModelValidator(), bulk));
            // Equal start and end pass, so a one-room range is allowed.
            bulk.RoomNumberEnd = 6;
            Assert.Empty(Failed(new RoombedConfigurationBulkBedsViewModelValidator(), bulk));
            // Two letters without a comma fail the suffix format, although the next test shows a
            // single letter passes.
            bulk.SuffixString = "AB";
            Assert.Equal(new[] { "Suffix Values should be in the format of a comma seperated list (A,B)." }, Messages(new RoombedConfigurationBulkBedsViewModelValidator(), bulk));
        }

        [Fact]
        public void BulkBedsTakeASingleSuffix()
        {
            // A single suffix without any comma passes, together with a two-room range.
            var bulk = new RoombedConfigurationBulkBedsViewModel { RoomNumberStart = 1, RoomNumberEnd = 2, DescriptionId = "1", SuffixString = "A" };
            Assert.Empty(Failed(new RoombedConfigurationBulkBedsViewModelValidator(), bulk));
        }

        [Fact]
        public void TheEarliestDatesHoldUnderADayFirstCulture()
        {
            // Saves the thread culture and switches to en-GB, where the day comes before the
            // month, so the lower date bounds must hold whatever the date format; finally puts the
            // saved culture back.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                var early = new DateTime(1870, 12, 31);
                // Every other value is valid, so each validator's failure comes from the early
                // date alone.
                var discharge = new DischargePatientViewModel { Patient = new PatientBanner { ID = "101" }, FacilityMovementTypeId = "3", DischargeStatusId = 1, Datetime = early };
                Assert.Equal(new[] { "Datetime.Date" }, Failed(new DischargePatientViewModelValidator(), discharge));
                var ward = new TransferWardViewModel { Patient = new PatientBanner { ID = "101" }, WardLocationId = 102, Datetime = early };
                Assert.Equal(new[] { "Datetime.Date" }, Failed(new TransferWardViewModelValidator(), ward));
                var provider = new TransferProviderViewModel { Patient = new PatientBanner { ID = "101" }, AttendingPhysician = new Person { Id = "1" }, Datetime = early };
                Assert.Equal(new[] { "Datetime.Date" }, Failed(new TransferProviderViewModelValidator(), provider));
                var specialty = new TransferSpecialtyViewModel { Patient = new PatientBanner { ID = "101" }, AttendingPhysician = new Person { Id = "1" }, SelectedFacilityTreatingSpecialty = new FacilityTreatingSpecialty { ID = "101" }, Datetime = early };
                Assert.Equal(new[] { "Datetime.Date" }, Failed(new TransferSpecialtyViewModelValidator(), specialty));
                // The admission detail gets the day before, and only the presence of
                // AdmissionDateTime is checked because the otherwise empty view model fails other
                // rules too.
                Assert.Contains("AdmissionDateTime", Failed(new PatientAdmissionDetailViewModelValidator(), new PatientAdmissionDetailViewModel { AdmissionDateTime = early.AddDays(-1) }));
                // A valid bed type and count leave AuthorizationDate as the only failure.
                var authorization = new WardLocationAuthorizationDateViewModel { AuthorizationDate = early, BedTypeId = "AM", NumberOfBedsAuthorized = 10 };
                Assert.Equal(new[] { "AuthorizationDate" }, Failed(new WardLocationAuthorizationDateViewModelValidator(), authorization));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BedInactivationNeedsAReasonAndRefusesColonsInItsComments()
        {
            var vm = new InactivateBedViewModel();
            // An empty inactivation needs only a reason.
            Assert.Equal(new[] { "OutOfServiceReasonId" }, Failed(new InactivateBedViewModelValidator(), vm));
            vm.OutOfServiceReasonId = "1";
            // A colon in Comments is reported under OtherInfo, not under Comments.
            vm.Comments = "ROOF: LEAK";
            Assert.Equal(new[] { "OtherInfo" }, Failed(new InactivateBedViewModelValidator(), vm));
            vm.Comments = "ROOF LEAK";
            Assert.Empty(Failed(new InactivateBedViewModelValidator(), vm));
        }

        [Fact]
        public void WardBedCountsStayWithinTheirAuthorization()
        {
            // Every required ward field is set, and one AM authorization of 12 beds is in effect.
            var vm = new GeneralWardConfigurationViewModel { Name = "5 NORTH", Abbreviation = "5N", DivisionId = "500", NServId = "1", PrintOrder = 1 };
            vm.AuthorizationDates = new ObservableCollection<AuthorizationDate>
            {
                new AuthorizationDate { BedType = new AuthorizationDateBedType { Code = "AM" }, NumberOfBeds = 12, DateOfAuthorization = Today }
            };
            Assert.Empty(Failed(new GeneralWardConfigurationViewModelValidator(), vm));

            // 13 adult medical beds exceed the 12 authorized; adult surgical beds have no
            // authorization, so any count above 0 fails.
            vm.NumberOfAdultMedicalBeds = 13;
            vm.NumberOfAdultSurgicalBeds = 2;
            Assert.Equal(new[] { "NumberOfAdultMedicalBeds", "NumberOfAdultSurgicalBeds" }, Failed(new GeneralWardConfigurationViewModelValidator(), vm));
            // Messages is unsorted, so this also pins the medical rule before the surgical one.
            Assert.Equal(new[] { "Adult Medical Beds must be less than or equal to 12.", "No Adult Surgical Beds have been authorized. The value must be 0." },
                Messages(new GeneralWardConfigurationViewModelValidator(), vm));

            vm.NumberOfAdultMedicalBeds = 12;
            vm.NumberOfAdultSurgicalBeds = 0;
            // At the authorized limit the counts pass, leaving print order 0 as the only failure.
            vm.PrintOrder = 0;
            Assert.Equal(new[] { "Print Order is required and must be greater than 0." }, Messages(new GeneralWardConfigurationViewModelValidator(), vm));
        }

        [Fact]
        public void SiteParametersNeedATimeLengthOnlyForTheBulletinsThatUseIt()
        {
            var vm = new AdtSiteParameterConfigurationViewModel();
            // With both bulletins off, no time length is needed.
            Assert.Empty(Failed(new AdtParameterConfigurationViewModelValidator(), vm));
            vm.ReadmissionBulletin = true;
            vm.ReturnToIcuBulletin = true;
            // Each bulletin, once on, requires its own time length.
            Assert.Equal(new[] { "TimeLengthForReturnToIcu", "TimeLengthOfReadmission" }, Failed(new AdtParameterConfigurationViewModelValidator(), vm));
            vm.TimeLengthOfReadmission = 30;
            vm.TimeLengthForReturnToIcu = 2;
            Assert.Empty(Failed(new AdtParameterConfigurationViewModelValidator(), vm));
        }

        [Fact]
        public void ConfigurationEntriesKeepTheirLengthsAndRanges()
        {
            // A two-character name and a one-character synonym both fail.
            var deficiency = new ChartDeficiencyMaintenanceItemEditViewModel { Name = "DS", Synonym = "X" };
            Assert.Equal(new[] { "Name", "Synonym" }, Failed(new ChartDeficiencyMaintenanceItemEditViewModelValidator(), deficiency));
            deficiency.Name = "DISCHARGE SUMMARY";
            // A null synonym is not checked, while the full name passes.
            deficiency.Synonym = null;
            Assert.Empty(Failed(new ChartDeficiencyMaintenanceItemEditViewModelValidator(), deficiency));

            var authorization = new WardLocationAuthorizationDateViewModel { AuthorizationDate = Today, BedTypeId = "AM", NumberOfBedsAuthorized = 100 };
            // 100 beds fail; the next step keeps 99 and only the date fails, so 99 is accepted.
            Assert.Equal(new[] { "NumberOfBedsAuthorized" }, Failed(new WardLocationAuthorizationDateViewModelValidator(), authorization));
            authorization.NumberOfBedsAuthorized = 99;
            // A future authorization date is refused.
            authorization.AuthorizationDate = Today.AddDays(1);
            Assert.Equal(new[] { "AuthorizationDate" }, Failed(new WardLocationAuthorizationDateViewModelValidator(), authorization));
        }
    }
}
