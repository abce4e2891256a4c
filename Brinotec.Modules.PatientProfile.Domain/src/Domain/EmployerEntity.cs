/*
 * Keeps an employer's name, phone and address on an aggregate keyed by a long id. Name, phone and
 * abbreviation change together through one method, which first asks the profile service about a
 * name clash. The five address fields are replaced together through the other method. The two
 * methods share no state and can be called in either order.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// An employer as it is written; Common's Employer is its read model.
    /// </summary>
    public class EmployerEntity : AggregateRoot<long>
    {
        public virtual string Name { get; set; }

        public virtual string Phone { get; set; }

        public virtual string Abbreviation { get; set; }

        public virtual string StreetAddress { get; set; }

        public virtual string StreetAddressLine2 { get; set; }

        public virtual string City { get; set; }

        public virtual State State { get; set; }

        public virtual string Zip { get; set; }

        /// <summary>
        /// Sets the name, phone and abbreviation; a name another employer holds raises EmployerAlreadyExist.
        /// </summary>
        public virtual void ChangeEmployerInformation(string name, string phone, string abbreviation, IPatientProfileService patientProfileService)
        {
            // Passing this employer's own Id lets the service leave it out of the comparison, so
            // keeping the same name is not reported as a clash.
            if (patientProfileService.IsEmployerExist(name, Id))
            {
                DomainEvents.Raise(new EmployerAlreadyExist());
            }

            // These assignments run whether or not the event was raised, so stopping a duplicate
            // name rests with whatever handles EmployerAlreadyExist.
            Name = name;
            Phone = phone;
            Abbreviation = abbreviation;
        }

        /// <summary>
        /// All five fields are overwritten at once, nulls included, with no validation, so callers
        /// must pass the whole address even to change one part.
        /// </summary>
        public virtual void ChangeAddress(string streetAddress, string streetAddressLine2, string city, State state, string zip)
        {
            StreetAddress = streetAddress;
            StreetAddressLine2 = streetAddressLine2;
            City = city;
            State = state;
            Zip = zip;
        }
    }
}
