/*
 * Models a bookable clinic resource that owns its access blocks and its assigned users with their
 * permission flags. Users join through AssignClinicToUser, or through SyncAddResourceUser, which
 * sets their flags with SynchResourceUser from the clinic's privileged users, owners and overbook
 * users. ProhibitAccessToResourceUsers and RemoveResourceUser take users out again. Most user
 * methods read Clinic.ClinicConfiguration and Clinic.ClinicParameter, so Clinic must be set before
 * they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class Resource : Entity<long>
    {
        public Resource()
        {
            AccessBlocks = new List<AccessBlockEntity>();
            ResourceUsers = new List<ResourceUser>();
        }

        public virtual Clinic Clinic { get; set; }
        public virtual string Name { get; set; }
        public virtual bool Inactive { get; set; }
        public virtual int? TimeScale { get; set; }
        public virtual string LetterText { get; set; }
        public virtual string NoShowLetter { get; set; }
        public virtual string ClinicCancellationLetter { get; set; }
        public virtual IList<AccessBlockEntity> AccessBlocks { get; set; }
        public virtual IList<ResourceUser> ResourceUsers { get; set; }

        public virtual void AddAccessBlock(DateTime startDateTime, DateTime endDateTime, int slots, AccessType accessType)
        {
            var acc = new AccessBlockEntity
            {
                Resource = this,
                StartTime = startDateTime,
                EndTime = endDateTime,
                Slots = slots,
                AccessType = accessType
            };
            AccessBlocks.Add(acc);
        }

        /// <summary>
        /// Replaces by removing and then adding, so the result is a new block rather than the old
        /// one edited; if no block has the given Id, a new block is still added.
        /// </summary>
        public virtual void ChangeAccessBlock(string accessBlockId, DateTime startDateTime, DateTime endDateTime, int slots, AccessType accessType)
        {
            RemoveAccessBlock(accessBlockId);
            AddAccessBlock(startDateTime, endDateTime, slots, accessType);
        }

        public virtual void RemoveAccessBlock(string accessBlockId)
        {
            // The Id string is converted once for each element compared, so a non-numeric Id
            // throws FormatException only when the list holds at least one block.
            var acc = AccessBlocks.FirstOrDefault(x => x.Id == Convert.ToInt64(accessBlockId));
            if (acc == null)
                return;
            acc.Resource = null;
            AccessBlocks.Remove(acc);
        }

        public virtual void AssignClinicToUser(Person user)
        {
            // A duplicate is reported through a domain event instead of an exception, and the list
            // stays unchanged.
            if (ResourceUsers.Any(x => x.User == user))
            {
                DomainEvents.Raise(new UserAlreadyAssignedToResource());
                return;
            }

            var ru = new ResourceUser
            {
                User = user,
                Resource = this
            };

            // ModifyAppointments is granted when ProhibitAccessToClinic is null or false; when it
            // is true the flag keeps its default.
            if (!Clinic.ClinicConfiguration.ProhibitAccessToClinic.HasValue ||
                !Clinic.ClinicConfiguration.ProhibitAccessToClinic.Value)
                ru.ModifyAppointments = true;

            ResourceUsers.Add(ru);
        }

        public virtual void SyncAddResourceUser(Person user, ISchedulingService service)
        {
            // Unlike AssignClinicToUser, a user already on the resource is skipped silently,
            // without an event.
            if (ResourceUsers.Any(x => x.User == user))
                return;

            var ru = new ResourceUser
            {
                User = user,
                Resource = this
            };

            SynchResourceUser(user, ru, service);

            ResourceUsers.Add(ru);
        }

        /// <summary>
        /// Matches users by Id rather than with ==. ModifySchedule and ModifyAppointments are only
        /// ever turned on here, never off, while Overbook and MasterOverbook are overwritten in
        /// both outcomes.
        /// </summary>
        public virtual void SynchResourceUser(Person user, ResourceUser resourceUser, ISchedulingService service)
        {
                OverbookUserEntity clinicUser;
                if (Clinic.ClinicConfiguration.ProhibitAccessToClinic.HasValue)
                {
                    // With access prohibited, every user gets ModifyAppointments, and privileged
                    // users and owners also get ModifySchedule.
                    if (Clinic.ClinicConfiguration.ProhibitAccessToClinic.Value)
                    {
                        if ((Clinic.ClinicConfiguration.PrivilegedUsers.Any(x => x.PrivilegedUser.Id == user.Id))
                            || (Clinic.ClinicParameter.Owners.Any(x => x.Owner.Id == user.Id)))
                        {
                            resourceUser.ModifySchedule = true;
                            resourceUser.ModifyAppointments = true;
                        }
                        else               
                            resourceUser.ModifyAppointments = true;
                        
                        clinicUser = Clinic.ClinicParameter.OverbookUsers.FirstOrDefault(x => x.User.Id == user.Id);
            
                        if (clinicUser != null)
                        {
                            resourceUser.Overbook = true;
                            resourceUser.ModifyAppointments = true;
                            // MasterOverbook is true only when the user's level equals the
                            // service's master level; a listed user with any other level gets
                            // Overbook true and MasterOverbook false.
                            resourceUser.MasterOverbook = clinicUser.OverbookLevel == service.GetMasterOverbookLevel();
                        }
                        else
                        {
                            resourceUser.Overbook = false;
                            resourceUser.MasterOverbook = null;
                        }

                        // Returning here keeps the prohibited case from also running the general
                        // branch below.
                        return;
                    }
                }

                    // Reached when ProhibitAccessToClinic is null or false; ordinary users get no
                    // schedule or appointment flag here, only privileged users and owners do.
                    if ((Clinic.ClinicConfiguration.PrivilegedUsers.Any(x => x.PrivilegedUser.Id == user.Id))
                        || (Clinic.ClinicParameter.Owners.Any(x => x.Owner.Id == user.Id)))
                    {
                        resourceUser.ModifySchedule = true;
                        resourceUser.ModifyAppointments = true;
                    }

                    clinicUser = Clinic.ClinicParameter.OverbookUsers.FirstOrDefault(x => x.User.Id == user.Id);

                    if (clinicUser != null)
                    {
                        resourceUser.Overbook = true;
                        resourceUser.ModifyAppointments = true;
                        resourceUser.MasterOverbook = clinicUser.OverbookLevel == service.GetMasterOverbookLevel();
                    }
                    else
                    {
                        resourceUser.Overbook = false;
                        resourceUser.MasterOverbook = null;
                    }
        }

        /// <summary>
        /// If "prohibit Clinic acess" is set to yes, synchronising users must 
        /// remove all non-privileged users and non-owners from Resource
        /// </summary>
        public virtual void ProhibitAccessToResourceUsers(bool prohibitAccess)
        {
            // Passing false leaves every user in place; only true removes anyone.
            if (!prohibitAccess)
                return;

            // all resource users that shouldn't be associated with resource
            foreach (var ru in 
                ResourceUsers.Where(x =>
                                    Clinic.ClinicConfiguration.PrivilegedUsers.FirstOrDefault(y => y.PrivilegedUser == x.User) == null &&
                                    Clinic.ClinicParameter.Owners.FirstOrDefault(y => y.Owner == x.User) == null).ToList())
            {
                // Users are kept when they are privileged or an owner, matched with ==. The filter
                // is copied with ToList first, so removing from ResourceUsers does not change the
                // sequence being enumerated.
                ResourceUsers.Remove(ru);
            }
        }

        public virtual void RemoveResourceUser(string userId)
        {
            // Matches by the user's Id and removes only the first matching entry; an unknown Id
            // changes nothing.
            var ru = ResourceUsers.FirstOrDefault(x => x.User.Id == userId);
            if (ru != null)
                ResourceUsers.Remove(ru);
        }
    }
}
