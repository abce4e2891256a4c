/*
 * A Model keyed by long that carries an insurer's names, contacts, type and status enums, a main
 * address and a separate billing address. IsAddressComplete checks only the main address.
 */
namespace Brinotec.Common.Models
{
    /// <summary>
    /// An insurance company with its addresses and billing rules, keyed by its IEN.
    /// </summary>
    public class Insurer : Model<long>, IMasterData
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string LongName { get; set; }

        public string Mnemonic { get; set; }

        public string Phone { get; set; }

        public string ContactPerson { get; set; }

        public string FederalTaxId { get; set; }

        public string ControlNumber { get; set; }

        public InsurerType InsurerType { get; set; }

        public TypeOfInsurer TypeOfInsurer { get; set; }

        public InsurerStatus Status { get; set; }

        public InsurerScreenDisplay ScreenDisplay { get; set; }

        public RxBillingStatus RxBillingStatus { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string Zip { get; set; }

        public string BillingOffice { get; set; }

        public string BillingStreet { get; set; }

        public string BillingCity { get; set; }

        public State BillingState { get; set; }

        public string BillingZip { get; set; }

        /// <summary>
        /// This and the three flags below are nullable, so null stays distinct from false.
        /// </summary>
        public bool? NetworkProvider { get; set; }

        public bool? MedicaidCoverageRequired { get; set; }

        public bool? MedicaidRateCodeRequired { get; set; }

        public bool? PlanNameRequired { get; set; }

        /// <summary>
        /// Street, city, zip and state must all be given.
        /// </summary>
        public virtual bool IsAddressComplete()
        {
            // A value that is only whitespace counts as missing; the billing fields are not looked
            // at. The method is virtual, so a subclass can change the rule.
            return !(string.IsNullOrWhiteSpace(Street) || string.IsNullOrWhiteSpace(City) || string.IsNullOrWhiteSpace(Zip) || State == null);
        }
    }
}
