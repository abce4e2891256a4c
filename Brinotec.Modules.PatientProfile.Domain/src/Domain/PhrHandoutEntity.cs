/*
 * Records whether a handout was given to a patient on PhrHandoutDate. The nullable Handout keeps
 * an unanswered entry apart from false, and IEN is typed DateTime.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using System;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PhrHandoutEntity : Entity<string>
    {
        public virtual DateTime IEN { get; set; }
        public virtual PatientGARRALIN Patient { get; set; }
        public virtual DateTime PhrHandoutDate { get; set; }
        public virtual bool? Handout { get; set; }
        public PhrHandoutEntity()
        {
        }
    }
}
