using System;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public partial class CreateMspPatientHandler
    {
        /// <summary>
        /// Starts the Medicare secondary payer questionnaire of the patient: given today and completed
        /// by the signed-on user; its pages are left open.
        /// </summary>
        public void Handle(CreateMspPatient message)
        {
            var patient = _repository.GetById<Patient>(message.PatientId);
            var user = _context.User.HasValue ? _repository.GetById<Person>(_context.User.Value.ToString()) : null;
            var mspPatient = new MspPatientEntity();
            mspPatient.BeginMspSurvey(patient, DateTime.Today, null, null, null, user);
            _repository.SaveChanges(mspPatient);
            _bus.Reply(new MessageResponse(message.MessageId, mspPatient.Id.ToString(), ResponseType.Success));
        }
    }
}
