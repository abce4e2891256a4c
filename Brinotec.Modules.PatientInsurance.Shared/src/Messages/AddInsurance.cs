/*
 * Carries the fields of a new insurer, with no patient link: identity, contact, flags, coded
 * lookups and two addresses.
 */
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Adds an insurer to the insurer file.
    /// </summary>
    [MessageDoc("For adding an Insurer")]
    public class AddInsurance : IMessage
    {
        public string MessageId { get; set; }

        public string Name { get; set; }

        public string LongName { get; set; }

        public string Phone { get; set; }

        public string ContactPerson { get; set; }

        /// <summary>
        /// The four flags are bool?, so each can be yes, no, or left unset as null.
        /// </summary>
        public bool? NetworkProvider { get; set; }

        public bool? MedicaidCoverageRequired { get; set; }

        public bool? MedicaidRateCodeRequired { get; set; }

        public bool? PlanNameRequired { get; set; }

        /// <summary>
        /// Coded values are passed as string IDs.
        /// </summary>
        public string InsurerTypeId { get; set; }

        public string RxBillingStatusId { get; set; }

        public string ScreenDisplayId { get; set; }

        public string StatusId { get; set; }

        /// <summary>
        /// Street, city, state and zip form the insurer's address; the Billing fields that follow
        /// form a separate billing address.
        /// </summary>
        public string Street { get; set; }

        public string City { get; set; }

        public string StateId { get; set; }

        public string Zip { get; set; }

        public string BillingOffice { get; set; }

        public string BillingStreet { get; set; }

        public string BillingCity { get; set; }

        public string BillingStateId { get; set; }

        public string BillingZip { get; set; }
    }
}
