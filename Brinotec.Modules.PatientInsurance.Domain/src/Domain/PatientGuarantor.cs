/*
 * Holds a patient's guarantor records as a list of PatientGuarantorEntry children, and lets
 * callers create, update or detach them by id. ChangePatientGuarantor finds an entry by id or
 * appends a fresh one, then overwrites its fields and links it back to this aggregate.
 * RemovePatientGuarantor clears an entry's patient, insurer and employer links but leaves the
 * entry in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientGuarantor : AggregateRoot<string>
    {
        public PatientGuarantor()
        {
            // Starting with an empty list lets ChangePatientGuarantor append without first
            // checking for null.
            PatientGuarantorEntries = new List<PatientGuarantorEntry>();
        }
        public virtual Patient Patient { get; set; }
        
        public virtual IList<PatientGuarantorEntry> PatientGuarantorEntries { get; set; }

        public virtual PatientGuarantorEntry ChangePatientGuarantor(string guarantorId,
                                                    InsurerGuarantor insurer,
                                                    Employer employer,
                                                    Patient patient,
                                                    Sex gender,
                                                    Relationship relationship,
                                                    string referenceNumber,
                                                    string poNumber,
                                                    DateTime dateOfBirth,
                                                    DateTime? startDate=null,
                                                    DateTime? endDate=null)
        {
            // The public setter can replace the list with null, so it is rebuilt here before the
            // lookup and Add below use it.
            if(PatientGuarantorEntries == null)
                PatientGuarantorEntries = new List<PatientGuarantorEntry>();
            
            // A new entry is created only when no existing entry has this id. Calling twice with
            // an id that is already in the list updates that one entry rather than adding a
            // second.
            var guarantorEntry = PatientGuarantorEntries.FirstOrDefault(x => x.Id == guarantorId);
            if(guarantorEntry == null)
            {
                guarantorEntry = new PatientGuarantorEntry();
                PatientGuarantorEntries.Add(guarantorEntry);
            }

            // Every field below is overwritten on each call, whether the entry is new or existing.
            // Passing null for employer or insurer clears that link, which changes what
            // GetGuarantorType reports.
            guarantorEntry.Guarantor = this;
            guarantorEntry.Employer = employer;
            guarantorEntry.Insurer = insurer;
            guarantorEntry.Gender = gender;
            guarantorEntry.Relation = relationship;
            guarantorEntry.Patient = patient;
            guarantorEntry.ReferenceNumber = referenceNumber;
            guarantorEntry.PoNumber = poNumber;
            guarantorEntry.DateOfBirth = dateOfBirth;
            return guarantorEntry;
        }

        public virtual void RemovePatientGuarantor(string guarantorId)
        {
            if (PatientGuarantorEntries == null)
                return;
            
            // The entry stays in PatientGuarantorEntries. With both Employer and Insurer cleared,
            // its GetGuarantorType falls back to GuarantorType.Patient.
            var entry = PatientGuarantorEntries.FirstOrDefault(x => x.Id == guarantorId);
            entry.Patient = null;
            entry.Insurer = null;
            entry.Employer = null;
        }
    }
}
