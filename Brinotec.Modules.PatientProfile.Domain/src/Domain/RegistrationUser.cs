/*
 * Lets a registering user create patients and add them to its Patients list. RegisterPatient sets
 * default eligibility, the SSN or the reason for having none, and the default tribe and quantum.
 * QuickRegisterPatient does only the SSN step. Both stamp this user as establishing person and
 * registrar, and both need Patients set beforehand because neither creates it.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class RegistrationUser : AggregateRoot<long>
    {
        public virtual string Name { get; set; }
        public virtual IList<Patient> Patients { get; set; }

        public virtual Patient RegisterPatient(Name name, DateTime dateOfBirth, Sex sex, IPatientProfileService patientProfileService, string ssn, ReasonForNoSSN reasonForNoSsn)
        {
            var patient = new Patient
                {
                    Name = name
                    , EligibilityStatus = patientProfileService.DefaultEligibility()
                    , EstablishedOn = DateTime.Now
                    , EstablishingUser = new Person { Id = Id.ToString(), Name = Name }
                    , UpdatedOn = DateTime.Now
                    , RegisteredBy = this
                };
            // A separate Person with the same Id and Name is passed as the acting user to the
            // calls below.
            var person = new Person {Id = Id.ToString(), Name = Name};
            // This runs before the patient is added, so if it throws, Patients is left unchanged.
            patient.ChangeSocialSecurity(person, patientProfileService, ssn, reasonForNoSsn);
            // DefaultQuantum is called twice, once for each of the two quantum arguments of
            // MemberOf.
            patient.MemberOf(person, patientProfileService.DefaultTribe(), patientProfileService.DefaultQuantum(), patientProfileService.DefaultQuantum());

            Patients.Add(patient);
            return patient;
        }
        
        public virtual Patient QuickRegisterPatient(Name name, DateTime dateOfBirth, Sex sex, IPatientProfileService patientProfileService, string ssn, ReasonForNoSSN reasonForNoSsn)
        {

            // Unlike RegisterPatient, no eligibility status or tribal membership is set here.
            var patient = new Patient
                {
                    Name = name
                    , EstablishedOn = DateTime.Now
                    , EstablishingUser = new Person { Id = Id.ToString(), Name = Name }
                    , UpdatedOn = DateTime.Now
                    , RegisteredBy = this
                };
            var person = new Person { Id = Id.ToString(), Name = Name };
            patient.ChangeSocialSecurity(person, patientProfileService, ssn, reasonForNoSsn);
            Patients.Add(patient);
            return patient;
        }
    }
}
