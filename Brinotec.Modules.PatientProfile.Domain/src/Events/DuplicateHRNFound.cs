/*
 * Empty marker event that registration handlers raise when a health record number is already in
 * use.
 */
using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.PatientProfile.Domain.Events
{
   public class DuplicateHRNFound : IDomainEvent
   {
   }
}
