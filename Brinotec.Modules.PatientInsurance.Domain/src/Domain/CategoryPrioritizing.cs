/*
 * Stores one insurance priority entry for a patient: the insurer and plan, the category, priority
 * number, coverage type, policy details, eligibility window and who entered it. All fields are
 * filled in together through Add.
 */
using System;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class CategoryPrioritizing : AggregateRoot<long>
    {
        public virtual DateTime DateOfEntry { get; set; }

        [CanBeNull]
        public virtual Patient Patient { get; set; }

        [CanBeNull]
        public virtual Insurer Insurer { get; set; }

        public virtual string Category { get; set; }

        public virtual DateTime EffectiveDateOfPriority { get; set; }

        public virtual DateTime? EligBeginDate { get; set; }

        public virtual  DateTime? EligEndDate { get; set; }

        public virtual Person EnteredBy { get; set; }

        public virtual int Priority { get; set; }

        public virtual string CoverageType { get; set; }

        public virtual string PolicyNumber { get; set; }

        public virtual string PolicyHolder { get; set; }

        public virtual Insurer Plan { get; set; }

        public virtual string RecordPtr { get; set; }

        /// <summary>
        /// Overwrites all fourteen properties with the arguments, with no validation. seq is stored
        /// as Category and Effec as EffectiveDateOfPriority. Null patient, insurer or eligibility
        /// dates are accepted as given.
        /// </summary>
        public virtual void Add(DateTime dateOfEntry, Patient pat, Insurer ins, string seq, DateTime Effec, DateTime? eligb, DateTime? elige, Person person, int priority, string coverage, string policyNum, string policyHolder, Insurer plan, string recordPtr)
        {
            DateOfEntry = dateOfEntry;
            Patient = pat;
            Insurer = ins;
            Category = seq;
            EffectiveDateOfPriority = Effec;
            EligBeginDate = eligb;
            EligEndDate = elige;
            EnteredBy = person;
            Priority = priority;
            CoverageType = coverage;
            PolicyHolder = policyHolder;
            PolicyNumber = policyNum;
            Plan = plan;
            RecordPtr = recordPtr;
        }
    }

}
