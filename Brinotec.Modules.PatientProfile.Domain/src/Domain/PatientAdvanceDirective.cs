/*
 * Keeps a patient's list of advance directive entries and adds, edits and removes entries in it by
 * id. New entries get a back-reference to this owner. The list is created on demand if it has been
 * set to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PatientAdvanceDirective : AggregateRoot<long>
    {
        public PatientAdvanceDirective()
        {
            AdvanceDirectives = new List<AdvanceDirectiveEntry>();
        }                

        #region object properties
        public virtual Patient Patient { get; set; }
        public virtual IList<AdvanceDirectiveEntry> AdvanceDirectives { get; set; }
        #endregion

        #region Members 
        public virtual void AddAdvanceDirective(DateTime dateOfEntry, bool? directive, string reason, EligibilityModifiers type)
        {
            // Re-creating the list here keeps Add working when the collection was replaced with
            // null after construction.
            if(AdvanceDirectives == null)
            {
                AdvanceDirectives = new List<AdvanceDirectiveEntry>();    
            }

            // No Id is given to the new entry here, and the date, directive, reason and type are
            // stored as passed, without checks.
            AdvanceDirectives.Add(new AdvanceDirectiveEntry
            {
                AdvanceDirective = this, 
                DateOfEntry = dateOfEntry, 
                Directive = directive, 
                Reason = reason, 
                Type = type
            });
        }
        /// <summary>
        /// The id must match exactly one entry: SingleOrDefault throws if two entries share it, and
        /// the assignments below need a match. A null list makes the call do nothing.
        /// </summary>
        public virtual void ChangeAdvanceDirective(string advanceDirectiveId, DateTime dateOfEntry, bool? directive, string reason, EligibilityModifiers type)
        {
            if (AdvanceDirectives != null)
            {
                var advanceDirectiveEntry = AdvanceDirectives.SingleOrDefault(x => x.Id == advanceDirectiveId);
                advanceDirectiveEntry.DateOfEntry = dateOfEntry;
                advanceDirectiveEntry.Type = type ?? null;
                advanceDirectiveEntry.Directive = directive;
                advanceDirectiveEntry.Reason = reason;
            }
        }
        /// <summary>
        /// A null list makes the call do nothing. As in ChangeAdvanceDirective, two entries sharing
        /// the id make SingleOrDefault throw before anything is removed.
        /// </summary>
        public virtual void RemoveAdvanceDirective(string advanceDirectiveId)
        {
            if (AdvanceDirectives != null)
            {
                var advanceDirectiveEntry = AdvanceDirectives.SingleOrDefault(x => x.Id == advanceDirectiveId);
                AdvanceDirectives.Remove(advanceDirectiveEntry);
            }
        }

        #endregion
    }    
}
