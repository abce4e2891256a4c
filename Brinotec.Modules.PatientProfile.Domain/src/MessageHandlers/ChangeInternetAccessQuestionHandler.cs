/*
 * Records a patient's answer to the internet access question, together with the email address, the
 * reminder preference and the generic information setting. Handle resolves the acting user, loads
 * the patient and builds the list of access methods from the message ids. It then applies
 * everything to the patient, saves once, raises PatientUpdatedEvent and replies with the patient
 * id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Models;
using System;
using System.Collections.Generic;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Domain.Events;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeInternetAccessQuestionHandler : IMessageHandler<ChangeInternetAccessQuestion>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly RequestContext _context;

        public ChangeInternetAccessQuestionHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            _repository = repository;
            _bus = bus;
            _context = context;
        }

        public void Handle(ChangeInternetAccessQuestion message)
        {
            // When the request context has no user, the acting user passed on is a freshly
            // constructed Person rather than one loaded from the repository.
            var person = new Person();
            if (_context.User.HasValue)
            {
                person = _repository.GetById<Person>(_context.User.Value.ToString());
            }
            var patient = _repository.GetById<Brinotec.Modules.PatientProfile.Domain.Domain.Patient>(long.Parse(message.PatientId));
            // The question date on the message is overwritten with the server's current time, so
            // any date the caller sent is ignored.
            message.InternetAccessQuestionInternetAccessQuestionDate = DateTime.Now;
            patient.EmailAddress = message.EmailAddress;


            //Internet Access.
            List<AccessTheWebFrom> internetAccessMethodList = null;

            // Internet Access List
            if (message.InternetAccessQuestionInternetAccessMethod != null &&
                message.InternetAccessQuestionInternetAccessMethod.Count > 0)
            {
                // The list stays null when the message has no method ids. Once created, it can
                // still end up empty if every id is blank or unresolved.
                internetAccessMethodList = new List<AccessTheWebFrom>();
                foreach (var InternetAccessMethodId in message.InternetAccessQuestionInternetAccessMethod)
                {
                    // Blank ids are skipped without a lookup, and ids the repository does not
                    // resolve are dropped. For ids "1", "" and "99", where only "1" exists, the
                    // list holds one item.
                    var internetAccessMethodItem = string.IsNullOrEmpty(InternetAccessMethodId) ? null : _repository.GetById<AccessTheWebFrom>(InternetAccessMethodId);
                    if (internetAccessMethodItem != null)
                    {
                        internetAccessMethodList.Add(internetAccessMethodItem);
                    }
                }
            }
            patient.ChangeInternetAccessQuestion(person, message.InternetAccessQuestionCanYouAccessTheInternet, message.InternetAccessQuestionInternetAccessQuestionDate, internetAccessMethodList);
            //Preferred reminder method
            PreferredReminderMethod preferredReminderMethod = string.IsNullOrEmpty(message.PreferredReminderMethodId) ? null : _repository.LoadById<PreferredReminderMethod>(message.PreferredReminderMethodId);
            // An empty PreferredReminderMethodId sets the patient's reminder method to null.
            patient.PreferredReminderMethod = preferredReminderMethod;
            patient.SendGenericInformation = message.SendGenericInformation;

            // Save the Patient object.
            _repository.SaveChanges(patient);




            // The event is raised only after SaveChanges returns, so an exception from the save
            // skips both the event and the reply.
            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            _bus.Reply(response);
        }
    }
}
