/*
 * Registers a patient from the short form. It turns a "P" SSN into a pseudo SSN, rejects a
 * manually entered health record number that is already in use, and creates the patient. It then
 * attaches demographics and the health record, or has the service generate a number. Finally it
 * announces the new patient and replies with its id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class QuickRegisterPatientHandler : IMessageHandler<QuickRegisterPatient>
    {
        private readonly IDomainRepository repository;
        private readonly IPatientProfileService patientProfileService;
        private readonly IBus bus;
        private readonly RequestContext context;

        public QuickRegisterPatientHandler(IDomainRepository repository, IPatientProfileService patientProfileService, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
            this.bus = bus;
            this.patientProfileService = patientProfileService;
        }

        public void Handle(QuickRegisterPatient message)
        {
            var user = repository.GetById<RegistrationUser>(context.User);
            // A blank Person stands in as the author of later changes when the request has no
            // user.
            var createdByPerson = new Person();
            if (context.User.HasValue) 
            {
                createdByPerson = repository.GetById<Person>(context.User.Value.ToString());
            }
            var facility = repository.GetById<Facility>(message.DivisionId);

            var legalName = new Name
                {
                    LastName = message.LastName,
                    FirstName = message.FirstName,
                    MiddleInitial = message.MiddleInitial,
                    Suffix = message.Suffix
                };

            // An SSN of "P", in any letter case, is replaced by a pseudo SSN built from the name
            // and birth date. The message itself is changed, so the generated value is what gets
            // registered.
            if (!string.IsNullOrEmpty(message.SocialSecurityNumber) && message.SocialSecurityNumber.Equals("P", System.StringComparison.CurrentCultureIgnoreCase))
            {
                message.SocialSecurityNumber = patientProfileService.GetPseudoSsn(legalName.FirstName, legalName.MiddleInitial, legalName.LastName, message.DateOfBirth);
            }

            // The duplicate check runs only for a number typed by hand. On a duplicate the handler
            // raises the event and returns with nothing saved and no bus reply.
            if (!message.AutoGenerateHrn && patientProfileService.IsHRNDuplicate(message.HealthRecordNumber, message.DivisionId, ""))
            {
                DomainEvents.Raise(new DuplicateHRNFound());
                return;
            }

            var sex = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Sex>(message.GenderId);
            var reasonForNoSsn = string.IsNullOrEmpty(message.ReasonForNoSsnId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.ReasonForNoSSN>(message.ReasonForNoSsnId);

            // The patient is saved once here, before demographics and the health record are
            // attached and saved in a second call.
            var patient = user.QuickRegisterPatient(legalName, message.DateOfBirth,
                                                    sex, patientProfileService, message.SocialSecurityNumber, reasonForNoSsn);
           
            repository.SaveChanges(patient);

            patient.ChangeDemographics(createdByPerson, message.DateOfBirth, sex);
            if (!message.AutoGenerateHrn)
            {
                patient.ChangeHealthRecord(createdByPerson, facility).ChangeNumber(patientProfileService, message.HealthRecordNumber, null, true);
            }
            repository.SaveChanges(patient);

            if (message.AutoGenerateHrn)
            {
                // Generation needs the saved patient's Id. A failure only raises an event;
                // registration still completes and replies with success.
                if (!patientProfileService.GenerateHrn(patient.Id, message.DivisionId))
                {
                    DomainEvents.Raise(new HRNGenerationFailed());
                }
            }

            DomainEvents.Raise(new PatientRegisteredEvent
            {
                PatientId = patient.Id.ToString()
            });

            // The reply payload is the new patient's id as text.
            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }
    }
}
