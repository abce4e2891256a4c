/*
 * Entity keyed by a string id that records, for one ward, a date of authorization, a bed type and
 * how many beds of that type are authorized.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;
using System;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class AuthorizationDateEntity : Entity<string>
    {
        public virtual DateTime DateOfAuthorization { get; set; }
        public virtual AuthorizationDateBedType BedType { get; set; }
        public virtual int NumberOfBeds { get; set; }
        public virtual Ward GarralinWardDefinition { get; set; }
    }
}
