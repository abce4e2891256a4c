/*
 * Updates a patient's community, Rx residence, street address and phone numbers, then stores the
 * free-text location of home through the word processing field service. The patient changes are
 * saved and PatientUpdatedEvent is raised before the location text is written, so a failure in
 * that service comes after the save and before any reply. Long location text is sent in groups of
 * lines, with the first call flagged false and later calls true. Empty text deletes the stored
 * field.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Messages;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Domain.Events;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientAddressHandler : IMessageHandler<ChangePatientAddress>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        /// <summary>
        /// Stores and deletes the location of home text outside the patient's SaveChanges.
        /// </summary>
        private readonly ISetWordProcessingFieldService service;

        public ChangePatientAddressHandler(IDomainRepository repository, IBus bus, RequestContext context,
                                            ISetWordProcessingFieldService service)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
        }

        public void Handle(ChangePatientAddress message)
        {
            var person = new Person();
            if (context.User.HasValue)
            {
                person = repository.LoadById<Person>(context.User.ToString());
            }

            var patient = repository.GetById<Domain.Patient>(long.Parse(message.PatientId));
            var state = string.IsNullOrEmpty(message.StateId) ? null : repository.LoadById<State>(message.StateId);
            // The community id is parsed as a long, so a non-numeric CurrentCommunityId throws
            // before any change is applied. The other optional ids are passed on as strings.
            var currentCommunity = string.IsNullOrEmpty(message.CurrentCommunityId) ? null : repository.LoadById<Community>(long.Parse(message.CurrentCommunityId));
            var rxResidence = string.IsNullOrEmpty(message.RxResidenceId) ? null : repository.LoadById<PatientResidence>(message.RxResidenceId);

            // The three changes are applied in this order to the same loaded patient and then
            // saved by a single SaveChanges call.
            patient.ChangePatientCommunity(person, currentCommunity, message.CommunityJoiningDate);
            patient.ChangePatientRxResidence(person, rxResidence);
            patient.ChangeAddress(person, message.StreetLine1, message.StreetLine2, message.StreetLine3, message.City, state, message.ZipCode, message.NonUsPostalCode,
                                  message.WorkPhone, message.ResidencePhone, message.OtherPhone);
            repository.SaveChanges(patient);

            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });


            //Location of Home
            if (!string.IsNullOrEmpty(message.LocationOfHome))
            {
                // The text is split into its lines at CRLF, CR or LF; the lines count toward the
                // limit of 50.
                string[] inputList = message.LocationOfHome.Split(new[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
                // Text of up to 50 lines goes to the service unchanged in one call, while text of
                // 120 lines, for example, takes the grouped path.
                if (inputList.Length > 50)
                {
                    // Split is called with 50, and each group it yields becomes one service call.
                    IEnumerable<IEnumerable<string>> split = inputList.Split(50);
                    // isFirst is false for the first group's call and true for every later call,
                    // so three groups send false, true, true.
                    bool isFirst = false;
                    foreach (var input in split)
                    {
                        System.Text.StringBuilder items = new System.Text.StringBuilder();

                        foreach (string item in input)
                        {
                            // The lines in a group are rejoined with a carriage return (char 13)
                            // after each one, whatever line ending the input used.
                            items.Append(item + System.Convert.ToChar(13));
                        }
                        // TrimEnd removes the trailing carriage return, so lines a and b become a,
                        // CR, b. It also strips the carriage returns left by empty lines at the
                        // end of a group.
                        string inputString = items.ToString().TrimEnd(System.Convert.ToChar(13));
                        service.SetWordProcessingField(9000001, 1201, long.Parse(patient.Id.ToString()), inputString, isFirst);
                        isFirst = true;
                    }
                }
                else
                {
                    // Short text is passed exactly as received, keeping its original line endings,
                    // with the flag set to false.
                    service.SetWordProcessingField(9000001, 1201, long.Parse(patient.Id.ToString()), message.LocationOfHome, false);
                }




            }
            else
            {
                // An empty or null location removes the stored field rather than writing an empty
                // value.
                service.DeleteWordProcessingField(9000001, 1201, patient.Id);
            }

            MessageResponse response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }
    }
}
