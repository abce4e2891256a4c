/*
 * MEF composes ActionCatalogService with ApplicationContext and two rules, so that the catalog can
 * reach each rule by its name through CanExecute. The ApplicationContext taken from the container
 * is the one the rules read, so the tests change the user or division on it and ask again. xUnit
 * builds a new instance, and so a new container, for every test, so those changes do not carry
 * over.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.Actions;
using Brinotec.Modules.Reports.ViewModels;
using Brinotec.Security.Services;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// The security module's action catalog with the rules the Reports list and the patient panel ask it, composed by
    /// MEF as the client composes them.
    /// </summary>
    public class RuleTests
    {
        private readonly IActionCatalogService catalog;
        private readonly ApplicationContext context;

        public RuleTests()
        {
            // Only these four types are in the catalog, so an action name that is not given here,
            // such as NoSuchAction, has no rule.
            var container = new CompositionContainer(new TypeCatalog(typeof(ActionCatalogService), typeof(ApplicationContext), typeof(ReportRole), typeof(CanViewFacesheetRule)));
            catalog = container.GetExportedValue<IActionCatalogService>();
            context = container.GetExportedValue<ApplicationContext>();
            context.CurrentUser = new User { Id = "1", Roles = new List<string> { "AdtClerk", "RegistrationClerk" } };
            context.CurrentDivision = new Institution { ID = 500 };
        }

        [Fact]
        public void ReportsListShowsReportsOfTheUsersRoles()
        {
            // True when at least one of the listed roles belongs to the user: here AdtClerk is
            // shared. The next lines show that a list with no shared role, or an empty list, gives
            // false.
            Assert.True(catalog.CanExecute("ReportRole", new List<string> { "SchedulingClerk", "AdtClerk" }));
            Assert.False(catalog.CanExecute("ReportRole", new List<string> { "SchedulingClerk" }));
            Assert.False(catalog.CanExecute("ReportRole", new List<string>()));
            // An unknown action name gives false rather than an exception.
            Assert.False(catalog.CanExecute("NoSuchAction"));
        }

        [Fact]
        public void FaceSheetNeedsARegistrationRoleAndAnHrnInTheDivision()
        {
            // The facility Id is the string "500" and must match the division's numeric ID 500.
            var patient = new PatientBanner { HealthRecordNumbers = new List<HealthRecordNumber> { new HealthRecordNumber { RecordNumber = "12345", Facility = new Facility { Id = "500" } } } };
            Assert.True(catalog.CanExecute("CanViewFacesheetRule", patient));

            // With the division changed to 501, the patient has no record number in it, so the
            // rule fails.
            context.CurrentDivision = new Institution { ID = 501 };
            Assert.False(catalog.CanExecute("CanViewFacesheetRule", patient));

            context.CurrentDivision = new Institution { ID = 500 };
            // With the division back at 500 but RegistrationClerk removed, the rule fails on the
            // role alone.
            context.CurrentUser.Roles = new List<string> { "AdtClerk" };
            Assert.False(catalog.CanExecute("CanViewFacesheetRule", patient));
        }
    }
}
