/*
 * Lists benefit-case actions, of which adding a case application is the only one.
 */
namespace Brinotec.Modules.PatientInsurance.Model
{
    public enum BenefitCasesAction
    {
        AddCaseApplication
    }
}
