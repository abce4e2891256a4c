/*
 * Holds a clinic's waiting list and its patient entries. AddToWaitingList appends entries, and the
 * other methods find them again by their string Id. Nothing here removes an entry from
 * WaitingListItems; both removal methods instead close entries by stamping DateRemovedFromList,
 * Resolution and UserWhoRemoved. RemoveFromWaitingList closes a single entry by Id, while
 * RemovePatientFromWaitingListAfterSuccessfulSchedule closes every open entry of one patient.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.Scheduling.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Scheduling.Domain.Domain
{
    public class ResourceWaitingList : AggregateRoot<long>
    {
        public ResourceWaitingList()
        {
            WaitingListItems = new List<PatientOnWaitingList>();
        }

        public virtual Clinic ClinicOrWard { get; set; }
        //------------------------------------------//
        public virtual bool Inactive { get; set; }
        //------------------------------------------//
        public virtual IList<PatientOnWaitingList> WaitingListItems { get; set; }
        //------------------------------------------//

        public virtual ResourceWaitingList CreateWaitingList(Clinic clinic)
        {
            // Sets the clinic and returns this same instance, replacing any earlier clinic without
            // a check.
            this.ClinicOrWard = clinic;

            return this;
        }

        public virtual PatientOnWaitingList AddToWaitingList(
            PatientEntity patient, 
            WaitingListPriority priority, 
            Person userWhoAdded,
            DateTime? recallDate,
            Person provider,
            WaitingListReason reasonAddedToList)
        {
            // Recreates the list if null was assigned through the setter.
            if (WaitingListItems == null)
            {
                WaitingListItems = new List<PatientOnWaitingList>();
            }

            // There is no duplicate check, so one patient can hold several open entries. The
            // entry's Id is not set here, and DateAddedToList comes from the local clock.
            var patientOnWaitingList = new PatientOnWaitingList
            {
                WaitingList = this,
                Patient = patient,
                Priority = priority,
                DateAddedToList = DateTime.Now,
                UserWhoAdded = userWhoAdded,
                RecallDate = recallDate,
                Provider = provider,
                ReasonAddedToList = reasonAddedToList
            };

            WaitingListItems.Add(patientOnWaitingList);

            return patientOnWaitingList;
        }

        public virtual PatientOnWaitingList UpdateWaitingListItem(string waitingListItemId, WaitingListPriority priority, WaitingListReason reasonAddded, Person provider, DateTime recallDate)
        {
            if (WaitingListItems != null)
            {
                // An unknown Id returns null and raises no event.
                var item = WaitingListItems.FirstOrDefault(x => x.Id == waitingListItemId);

                if (item != null)
                {
                    // A null argument means "leave unchanged", so this method cannot clear
                    // priority, reason or provider.
                    if (priority != null)
                    {
                        item.Priority = priority;
                    }
                    if(reasonAddded != null)
                    {
                        item.ReasonAddedToList = reasonAddded;
                    }
                    if (provider != null)
                    {
                        item.Provider = provider;
                    }
                    // recallDate cannot be null, so default(DateTime) stands for "no change", and
                    // RecallDate cannot be cleared here.
                    if(recallDate != default(DateTime))
                    {
                        item.RecallDate = recallDate;
                    }

                    return item;
                }
            }

            return null;
        }

        public virtual PatientOnWaitingList RemoveFromWaitingList(string waitListItemId, WaitingListReason resolution, Person user)
        {
            if (WaitingListItems != null)
            {
                var item = WaitingListItems.FirstOrDefault(x => x.Id == waitListItemId);

                if (item != null)
                {
                    // There is no check for an already closed entry, so closing it again
                    // overwrites the earlier removal date, resolution and user.
                    item.DateRemovedFromList = DateTime.Now;
                    item.Resolution = resolution;
                    item.UserWhoRemoved = user;

                    return item;
                }
            }

            return null;
        }

        public virtual bool RemovePatientFromWaitingListAfterSuccessfulSchedule(long patientId,
            WaitingListReason resolution, Person user)
        {
            if (WaitingListItems != null)
            {
                // Open means DateRemovedFromList is unset, and every entry's Patient must be
                // non-null. ToList fixes the set before the loop changes the entries.
                var openItems = WaitingListItems.Where(x => x.Patient.Id == patientId && !x.DateRemovedFromList.HasValue).ToList();

                if (openItems.Count > 0)
                {
                    foreach (var val in openItems)
                    {
                        val.DateRemovedFromList = DateTime.Now;
                        val.Resolution = resolution;
                        val.UserWhoRemoved = user;
                    }

                    // True if at least one open entry was closed. False if there were none, or if
                    // the list is null.
                    return true;
                }
            }

            return false;
        }
    }
}
