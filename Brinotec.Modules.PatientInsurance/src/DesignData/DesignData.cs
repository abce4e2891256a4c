/*
 * Builds sample view models filled with fixed placeholder values. Each getter creates a new object
 * graph on every read, and the dates come from FluentDateTime relative to the current clock, so
 * they shift between reads. BenefitCoordinatorCaseDetailView places its sample case in the view
 * model's Case property.
 */
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.DesignData
{
    public class DesignData
    {
        public PatientCasesViewModel PatientBenefitsView
        {
            get
            {
                var viewModel = new PatientCasesViewModel();

                // One Person instance fills the receiver, assigner, assignee and completer roles,
                // so a change to it shows up in every role.
                var person = new Person { Id = "1", Name = "JOHN,DOE" };
                var caseApplication = new CaseApplication
                {
                    ApplicationType = new PatientApplicationType { Id = "1", Name = "APPLICATION TYPE" },
                    DateApplicationObtained = 2.Months().Ago(),
                    OverallStatusOfApplication = new OverallStatusOfApplication { Id = "1", Name = "OVERALL STATUS" },
                    PersonReceivingApplication = person
                };

                var patientCase = new BenefitCoordinatorCase
                {
                    Patient = new Patient { ID = "1", Name = "JOHN,DOE Jr" },
                    Notes = "This is notes. This is notes This is notes This is notes This is notes",
                    Status = new Status { Id = "1", Name = "OPEN" },
                    AssignedBy = person,
                    AssignedTo = person,
                    DateAssigned = 2.Months().Ago(),
                    CaseNumber = "123456",
                    CaseReason = "NO REASON",
                    DateCompleted = 1.Months().Ago(),
                    CompletedBy = person,
                    CaseWorker = person.Name,
                    CaseApplications = { caseApplication, caseApplication, caseApplication },
                    CaseType = new CaseType { Id = "1", Name = "INPATIENT" }
                };

                return viewModel;
            }
        }

        public BenefitCoordinatorCaseDetailViewModel BenefitCoordinatorCaseDetailView
        {
            get
            {
                var viewModel = new BenefitCoordinatorCaseDetailViewModel();

                // These values match the other property's sample case, so both views show the same
                // data.
                var person = new Person { Id = "1", Name = "JOHN,DOE" };
                var caseApplication = new CaseApplication
                {
                    ApplicationType = new PatientApplicationType { Id = "1", Name = "APPLICATION TYPE" },
                    DateApplicationObtained = 2.Months().Ago(),
                    OverallStatusOfApplication = new OverallStatusOfApplication { Id = "1", Name = "OVERALL STATUS" },
                    PersonReceivingApplication = person
                };

                var patientCase = new BenefitCoordinatorCase
                {
                    Patient = new Patient { ID = "1", Name = "JOHN,DOE Jr" },
                    Notes = "This is notes. This is notes This is notes This is notes This is notes",
                    Status = new Status { Id = "1", Name = "OPEN" },
                    AssignedBy = person,
                    AssignedTo = person,
                    DateAssigned = 2.Months().Ago(),
                    CaseNumber = "123456",
                    CaseReason = "NO REASON",
                    DateCompleted = 1.Months().Ago(),
                    CompletedBy = person,
                    CaseWorker = person.Name ,
                    CaseApplications = { caseApplication, caseApplication, caseApplication },
                    CaseType = new CaseType { Id = "1", Name = "INPATIENT" }
                };

                // Without this assignment the detail view model would carry no case.
                viewModel.Case = patientCase;
                return viewModel;
            }
        }
    }
}
