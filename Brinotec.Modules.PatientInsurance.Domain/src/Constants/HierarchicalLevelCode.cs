/*
 * X12 hierarchical level codes for the information source, receiver, subscriber and dependent
 * levels of a transaction.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class HierarchicalLevelCode
    {
        public const string InformationSource = "20";
        public const string InformationReceiver = "21";
        public const string Subscriber = "22";
        public const string Dependent = "23";
    }

}
