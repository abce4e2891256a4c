using System;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// One personal health record access answer, keyed by its date.
    /// </summary>
    public class PhrAccessEntity : Entity<string>
    {
        public virtual DateTime IEN { get; set; }

        public virtual PatientGARRALIN Patient { get; set; }

        public virtual DateTime PhrAccessDate { get; set; }

        public virtual bool Access { get; set; }
    }
}
