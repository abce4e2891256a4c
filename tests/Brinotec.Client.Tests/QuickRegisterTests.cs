/*
 * Starts from a view model that passes QuickRegisterPatientViewModelValidator, changes a few
 * fields, and compares the names of the properties that then fail. Failed reduces the errors to
 * distinct property names in the order they are first reported. The tests therefore pin which
 * fields fail and in what order, not how many rules fail on each field.
 */
using System;
using System.Linq;
using Brinotec.Modules.PatientWorkspace.Validators;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// Quick register's rules, checked by its validator as the popup checks them before it sends QuickRegisterPatient.
    /// </summary>
    public class QuickRegisterTests
    {
        /// <summary>
        /// The baseline that passes every rule. Each test changes it only as far as the rule it
        /// checks needs.
        /// </summary>
        private static QuickRegisterPatientViewModel Valid()
        {
            return new QuickRegisterPatientViewModel
            {
                LastName = "SMITH", FirstName = "JOHN", SocialSecurityNumber = "123-45-6789", GenderId = "M",
                DateOfBirth = new DateTime(1980, 5, 1),
            };
        }

        private static string[] Failed(QuickRegisterPatientViewModel viewModel)
        {
            // Distinct keeps the first occurrence of each name, so the expected arrays follow the
            // order in which the validator reports its errors.
            return new QuickRegisterPatientViewModelValidator().Validate(viewModel).Errors.Select(e => e.PropertyName).Distinct().ToArray();
        }

        [Fact]
        public void QuickRegisterAcceptsACompletePatient()
        {
            var viewModel = Valid();
            Assert.Empty(Failed(viewModel));
            viewModel.MiddleInitial = "Q";
            viewModel.Suffix = "JR";
            // Full name is LAST,FIRST followed by the middle initial and the suffix, each after a
            // space.
            Assert.Equal("SMITH,JOHN Q JR", viewModel.PatientFullName);
        }

        [Fact]
        public void QuickRegisterNeedsAnSsnOrAReasonForNone()
        {
            var viewModel = Valid();
            viewModel.SocialSecurityNumber = null;
            // The raw errors are read here so that the message of the first error can be checked
            // as well as the order: the SSN error comes before the error for the missing reason.
            var errors = new QuickRegisterPatientViewModelValidator().Validate(viewModel).Errors;
            Assert.Equal(new[] { "SocialSecurityNumber", "ReasonForNoSsnId" }, errors.Select(e => e.PropertyName).ToArray());
            Assert.Equal("At least one among the following must be selected: SSN", errors[0].ErrorMessage);

            viewModel.ReasonForNoSsnId = "1";
            Assert.Empty(Failed(viewModel));
            // Even with a reason set, this number starting with 666 fails on SocialSecurityNumber,
            // so a number that is given is still checked.
            viewModel.SocialSecurityNumber = "666-12-3456";
            Assert.Equal(new[] { "SocialSecurityNumber" }, Failed(viewModel));
        }

        [Fact]
        public void QuickRegisterChecksHrnNamesAndDateOfBirth()
        {
            var viewModel = Valid();
            // With AutoGenerateHrn off, an empty HealthRecordNumber fails, A12345 fails, and
            // T12345 passes.
            viewModel.AutoGenerateHrn = false;
            Assert.Equal(new[] { "HealthRecordNumber" }, Failed(viewModel));
            viewModel.HealthRecordNumber = "A12345";
            Assert.Equal(new[] { "HealthRecordNumber" }, Failed(viewModel));
            viewModel.HealthRecordNumber = "T12345";
            Assert.Empty(Failed(viewModel));

            viewModel.FirstName = "J0HN";
            viewModel.DateOfBirth = DateTime.Today.AddDays(1);
            viewModel.GenderId = null;
            // Three faults at once give three names in one pass, in the order FirstName (a digit),
            // DateOfBirth (tomorrow), GenderId (missing).
            Assert.Equal(new[] { "FirstName", "DateOfBirth", "GenderId" }, Failed(viewModel));
        }
    }
}
