/*
 * Updates a patient's primary and preferred languages, English proficiency, interpreter need and
 * other spoken languages. Handle resolves the acting user and every code value before loading the
 * patient. The main language change is applied only when the primary or the preferred language
 * resolves, and the patient is then saved. The other languages are added next and the patient is
 * saved again. PatientUpdatedEvent is raised and the patient id is replied after that second save.
 */
using System;
using System.Collections.Generic;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Common.Messages;
using Brinotec.Common.Constants;
using Brinotec.Common.Models;
using System.Transactions;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientLanguageHandler : IMessageHandler<ChangePatientLanguage>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePatientLanguageHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;

        }

        public void Handle(ChangePatientLanguage message)
        {
            var person = new Person();
            if (context.User.HasValue)
            {
                person = repository.GetById<Person>(context.User.Value.ToString());
            }
            // The entry date on the message is set to the current time, but ChangePatientLanguages
            // below takes its own DateTime.Now rather than this field.
            message.LanguagesEntryDate = DateTime.Now;
            Brinotec.Modules.PatientProfile.Models.Languages primaryLanguage = string.IsNullOrEmpty(message.PrimaryLanguageId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.Languages>(message.PrimaryLanguageId);
            Brinotec.Modules.PatientProfile.Models.Languages preferedLanguage = string.IsNullOrEmpty(message.PreferredLanguageId) ? null : repository.GetById<Brinotec.Modules.PatientProfile.Models.Languages>(message.PreferredLanguageId);
            // Proficiency and interpreter values reach the patient only through
            // ChangePatientLanguages, so they are not applied when neither language resolves.
            EnglishProficiency engProficiency = string.IsNullOrEmpty(message.EnglishProficiencyId) ? null : repository.GetById<EnglishProficiency>(message.EnglishProficiencyId);
            InterpreterRequired interpreterRequired = string.IsNullOrEmpty(message.InterpreterRequiredId) ? null : repository.GetById<InterpreterRequired>(message.InterpreterRequiredId);

            // The list is created here, so it is never null below. AddOtherLanguages therefore
            // runs for every message, with an empty list when no other language resolves.
            List<Brinotec.Modules.PatientProfile.Models.Languages> otherLanguageList = new List<Brinotec.Modules.PatientProfile.Models.Languages>();

            if (message.OtherLanguageList != null && message.OtherLanguageList.Count > 0)
            {
                foreach (var language in message.OtherLanguageList)
                {
                    // Unlike the single-value ids above, these ids are looked up without a blank
                    // check, and ids that do not resolve to a language are left out.
                    Brinotec.Modules.PatientProfile.Models.Languages otherLanguage = repository.GetById<Brinotec.Modules.PatientProfile.Models.Languages>(language);
                    if (otherLanguage != null)
                    {
                        otherLanguageList.Add(otherLanguage);
                    }
                }
            }


            Brinotec.Modules.PatientProfile.Domain.Domain.Patient patient = repository.GetById<Brinotec.Modules.PatientProfile.Domain.Domain.Patient>(long.Parse(message.PatientId));
            // For example, an empty PrimaryLanguageId with a PreferredLanguageId that names a
            // stored language still applies the change, with a null primary language.
            if (primaryLanguage != null || preferedLanguage != null)
            {
                patient.ChangePatientLanguages(person, DateTime.Now, primaryLanguage, preferedLanguage, engProficiency, interpreterRequired);
            }
            // This first save persists the main language change before the other languages are
            // added, and the second save persists the added languages.
            repository.SaveChanges(patient);
            if (otherLanguageList != null)
            {
                patient.AddOtherLanguages(person, otherLanguageList);
            }
            repository.SaveChanges(patient);


            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            MessageResponse response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);

        }
    }
}
