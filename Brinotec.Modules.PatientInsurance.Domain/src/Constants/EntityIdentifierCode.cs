/*
 * X12 entity identifier codes naming the payer, facility, subscriber and dependent parties in a
 * transaction.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public class EntityIdentifierCode
    {
        public const string Payer = "PR";
        public const string Facility = "FA";
        public const string SubscribedOrInsured = "IL";
        public const string Dependent = "03";
    }
}
