/*
 * Replaces a clinic's four letters from a ChangeClinicLetters message: pre-appointment, no-show,
 * clinic cancellation and appointment cancellation. It then raises ClinicConfigurationChanged,
 * saves the clinic and replies with the clinic's id.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using System;

    using Brinotec.Modules.Scheduling.Domain.Domain;
    using Brinotec.Modules.Scheduling.Domain.Events;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;

    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;

    public class ChangeClinicLettersHandler : IMessageHandler<ChangeClinicLetters>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeClinicLettersHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeClinicLetters message)
        {
            var clinic = repository.GetById<Clinic>(Convert.ToInt64(message.ClinicId));

            // An empty letter id passes null for that letter, and the four letters must stay in
            // the order ChangeLetters expects.
            var preApplLetter = string.IsNullOrEmpty(message.PreAppointmentLetterId) ? null : this.repository.GetById<Letter>(message.PreAppointmentLetterId);

            var noShowLetter = string.IsNullOrEmpty(message.NoShowLetterId) ? null : this.repository.GetById<Letter>(message.NoShowLetterId);

            var canceledLetter = string.IsNullOrEmpty(message.ClinicCancellationLetterId) ? null : this.repository.GetById<Letter>(message.ClinicCancellationLetterId);

            var patientCancellationLetter = string.IsNullOrEmpty(message.AppointmentCancellationLetterId) ? null : this.repository.GetById<Letter>(message.AppointmentCancellationLetterId);

            clinic.ClinicConfiguration.ChangeLetters(preApplLetter, noShowLetter, canceledLetter, patientCancellationLetter);

            // Only ClinicId is set on this event, and it is raised before the save.
            DomainEvents.Raise(new ClinicConfigurationChanged { ClinicId = message.ClinicId });

            repository.SaveChanges(clinic);
            bus.Reply(new Common.Messages.MessageResponse(message.MessageId, clinic.Id.ToString()));
        }
    }
}
