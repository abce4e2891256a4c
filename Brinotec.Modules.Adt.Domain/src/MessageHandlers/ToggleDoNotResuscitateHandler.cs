/*
 * Handles ToggleDoNotResuscitate by loading the patient and moving the patient's Condition to the
 * next state in a fixed transition table. It then saves and raises a PatientDemographicChanged
 * signal for the patient's current admission before replying with the patient id. A blank
 * PatientId or an unknown patient returns with no reply at all.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Signals;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class ToggleDoNotResuscitateHandler : IMessageHandler<ToggleDoNotResuscitate>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ToggleDoNotResuscitateHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ToggleDoNotResuscitate message)
        {
            // long.Parse throws on a non-numeric id.
            var patient = !string.IsNullOrEmpty(message.PatientId)
                            ? repository.GetById<ADTPatientEntity>(long.Parse(message.PatientId))
                            : null;

            if (patient == null)
                return;

            #region Condition

            // Transitions by code: none becomes D, D becomes none, S becomes B, and B becomes S.
            // Any other code matches no case and is left unchanged, but is still saved and
            // signalled.
            if (patient.Condition == null)
                patient.Condition = repository.GetById<Common.Models.Condition>("D");
            else
            {
                switch (patient.Condition.Code)
                {
                    case "D":
                        patient.Condition = null;
                        break;
                    case "S":
                        patient.Condition = repository.GetById<Common.Models.Condition>("B");
                        break;

                    case "B":
                        patient.Condition = repository.GetById<Common.Models.Condition>("S");
                        break;
                }
            }

            #endregion

            repository.SaveChanges(patient);

            //find the selected admissionId
            var selectedCurrentPatientAdmissionId = patient.CurrentAdmission.Id.ToString();

            DomainEvents.Raise(new SignalInpatientAdmissionChanged
            {
                Action = InpatientAdmissionAction.PatientDemographicChanged,
                InpatientAdmissionId = selectedCurrentPatientAdmissionId
            });

            bus.Reply(new MessageResponse(message.MessageId, message.PatientId, ResponseType.Success));
        }
    }
}
