/*
 * Records one out-of-service period for a room bed, with a reason and a comment, keyed by a string
 * Id.
 */
using System;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    public class OutOfServiceDateEntity : Entity<string>
    {
        public virtual RoomBedEntity RoomBed { get; set; }
        public virtual DateTime OutOfServiceDate { get; set; }
        public virtual MasOutOfService Reason { get; set; }
        public virtual string Comment { get; set; }
        /// <summary>
        /// Null means no return-to-service date has been recorded.
        /// </summary>
        public virtual DateTime? ReturnToServiceDate { get; set; }
    }
}
