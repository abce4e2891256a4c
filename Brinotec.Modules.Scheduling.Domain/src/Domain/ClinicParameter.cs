/*
 * Holds per-clinic scheduling settings along with the people tied to the clinic as owners or
 * overbook users. The add methods search by person before adding, so they skip or update an
 * existing entry rather than add a second one. Each new entry points back to this parameter set.
 * The remove and change methods look entries up by their own string Id instead of by person.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;
using PrintRxProfiles = Brinotec.Modules.Scheduling.Models.PrintRxProfiles;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ClinicParameter : Entity<long>
    {
        /// <summary>
        /// Both lists start empty so the add and remove methods can run on a new instance without
        /// null checks.
        /// </summary>
        public ClinicParameter()
        {
            OverbookUsers = new List<OverbookUserEntity>();
            Owners = new List<ClinicOwnerEntity>();
        }

        public virtual bool PrintHealthSummary { get; set; }

        public virtual bool PrintAddressInsuranceUpdate { get; set; }

        public virtual bool CreateVisitAtCheckin { get; set; }

        public virtual bool MultipleClinicCodesUsed { get; set; }

        public virtual bool VisitProviderRequired { get; set; }

        public virtual bool OtherInfoOnCheckin { get; set; }

        public virtual ServiceSection HospitalServiceSection { get; set; }

        public virtual int WaitingPeriodForNoShows { get; set; }

        public virtual PrintRxProfiles PrintRxProfiles { get; set; }

        public virtual ClinicServiceCategory ClinicServiceCategory { get; set; }

        public virtual string PyxisLocation { get; set; }

        public virtual IList<ClinicOwnerEntity> Owners { get; set; }
        public virtual IList<OverbookUserEntity> OverbookUsers { get; set; }
        public virtual Clinic Clinic { get; set; }

        /// <summary>
        /// Matches the person with ==; when an owner entry already exists nothing changes, so
        /// calling twice leaves a single entry.
        /// </summary>
        public virtual void AddClinicOwner(Person person)
        {
            var owner = Owners.FirstOrDefault(x => x.Owner == person);
            if (owner == null)
            {
                owner = new ClinicOwnerEntity
                {
                    Owner = person,
                    ClinicParameter = this
                };

                Owners.Add(owner);
            }
        }

        /// <summary>
        /// Acts as add-or-update: adding the same person twice, first with one level and then
        /// another, leaves one entry holding the second level.
        /// </summary>
        public virtual void AddOverbookUser(Person person, OverbookLevel level)
        {
            var ou = OverbookUsers.FirstOrDefault(x => x.User == person);
            if (ou == null)
            {
                ou = new OverbookUserEntity
                {
                    User = person,
                    ClinicParameter = this,
                    OverbookLevel = level
                };
                OverbookUsers.Add(ou);
            } 
            else
                ou.OverbookLevel = level;

        }

        /// <summary>
        /// Returns the removed entry, or null when no owner has this Id; RemoveOverbookUser works
        /// the same way on OverbookUsers.
        /// </summary>
        public virtual ClinicOwnerEntity RemoveClinicOwner(string clinicOwnerId)
        {
            var owner = Owners.FirstOrDefault(x => x.Id == clinicOwnerId);
            Owners.Remove(owner);
            return owner;
        }

        public virtual OverbookUserEntity RemoveOverbookUser(string overbookUserId)
        {
            var overusr = OverbookUsers.FirstOrDefault(x => x.Id == overbookUserId);
            OverbookUsers.Remove(overusr);
            return overusr;
        }

        /// <summary>
        /// Unlike AddOverbookUser, this finds the entry by its own Id rather than by person and
        /// returns the changed entry.
        /// </summary>
        public virtual OverbookUserEntity ChangeOverbookUser(string clinicOverbookUserId, OverbookLevel level)
        {
            var overusr = OverbookUsers.FirstOrDefault(x => x.Id == clinicOverbookUserId);
            overusr.OverbookLevel = level;

            return overusr;
        }
    }
}
