/*
 * Sets a patient's health record number at a given facility, with an optional record disposition.
 * It saves the patient, raises a patient-updated event and replies with the patient id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Services;
using System;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class RecordHealthRecordNumberHandler : IMessageHandler<RecordHealthRecordNumber>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientProfileService patientProfileService;
        private readonly RequestContext context;

        public RecordHealthRecordNumberHandler(IDomainRepository repository, IBus bus, IPatientProfileService patientProfileService, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientProfileService = patientProfileService;
            this.context = context;
        }

        public void Handle(RecordHealthRecordNumber message)
        {
            Person user = null;
            // The person is loaded only when the request has a user; otherwise null is passed as
            // the acting person.
            if (context.User != null)
            {
                user = repository.GetById<Person>(context.User.ToString());
            }

            // Convert.ToInt64 returns 0 for a null PatientId and throws on non-numeric text.
            var patient = repository.GetById<Patient>(Convert.ToInt64(message.PatientId));
            var facility = repository.GetById<Facility>(message.FacilityId);
            // An empty disposition id yields null rather than a lookup.
            var recordDisposition = string.IsNullOrEmpty(message.RecordDispositionId) ? null : repository.GetById<PatientRecordDisposition>(message.RecordDispositionId);

            // This passes false as the last ChangeNumber argument, where the registration handlers
            // pass true.
            patient.ChangeHealthRecord(user, facility).ChangeNumber(patientProfileService, message.RecordNumber, recordDisposition, false);
            repository.SaveChanges(patient);
            DomainEvents.Raise(new PatientUpdatedEvent
            {
                PatientId = message.PatientId
            });

            // The reply payload is the patient id as text.
            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }
    }
}
