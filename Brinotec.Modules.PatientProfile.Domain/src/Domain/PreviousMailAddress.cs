/*
 * Stores one former mailing address of a patient, keyed by a string id. It carries the date the
 * address changed and a reference back to the Patient it belonged to.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// An address the patient had before, archived when it changed.
    /// </summary>
    public class PreviousMailAddress : Entity<string>
    {
        public virtual Patient Patient { get; set; }

        public virtual DateTime DateChanged { get; set; }

        public virtual string StreetLine1 { get; set; }

        public virtual string StreetLine2 { get; set; }

        /// <summary>
        /// A third street line, one more than EmployerEntity keeps, so copying between the two
        /// cannot be one-to-one.
        /// </summary>
        public virtual string StreetLine3 { get; set; }

        public virtual string City { get; set; }

        public virtual State State { get; set; }

        public virtual string ZipCode { get; set; }

        /// <summary>
        /// The residence phone is archived with the address, so each old phone stays paired with
        /// the place it belonged to.
        /// </summary>
        public virtual string ResidencePhone { get; set; }
    }
}
