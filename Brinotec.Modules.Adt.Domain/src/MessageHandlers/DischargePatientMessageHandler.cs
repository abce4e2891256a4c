/*
 * Discharges a patient through IAdtVisitService.DischargeMovement, passing the message fields, the
 * current user's id and the facility id. DischargeMovement returns a string that is split on '^'.
 * A string with no '^' counts as success: the handler raises SignalInpatientAdmissionChanged with
 * the Discharge action and ADTActionTakenTrackSensitivePatient, then replies with that string.
 * Otherwise the second piece becomes the failure reply's error text.
 */
using System;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Services;
using Brinotec.Common.Models;
using System.Globalization;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class DischargePatientMessageHandler : IMessageHandler<Messages.DischargePatient>
    {
        private readonly IBus bus;
        private readonly IDomainRepository repository;
        private readonly RequestContext context;
        private readonly IAdtVisitService visitService;

        public DischargePatientMessageHandler(IBus bus, IDomainRepository repository, RequestContext context, IAdtVisitService visitService)
        {
            this.bus = bus;
            this.repository = repository;
            this.context = context;
            this.visitService = visitService;
        }

        public void Handle(Messages.DischargePatient message)
        {

            // The user id is formatted with the invariant culture to form the repository key.
            Person person = context.User.HasValue ? this.repository.GetById<Person>(context.User.Value.ToString(CultureInfo.InvariantCulture)) : null;
            Facility facility = context.Facility != null ? this.repository.GetById<Facility>(context.Facility.ToString(CultureInfo.InvariantCulture)) : null;
            // With no current user nothing is done and no reply is sent. When no facility was
            // loaded, no facility id is passed.
            if (person != null)
            {
                var response = this.visitService.DischargeMovement(message.PatientId, message.DischargeDateTime, message.DischargeStatusId, message.FacilityMovementTypeId,message.TransferFacilityId, person.Id, facility != null ? facility.Id : null, message.AdmissionId.ToString(), message.IsReAdmit);
                // Two worked cases. "4411" gives one piece, so response stays "4411" and a success
                // reply follows. "0^Bad date" gives two pieces, so response becomes "Bad date" and
                // the else branch sends it as the failure text.
                var responseMessage = response.Split('^');
                if (responseMessage.Length >= 2)
                    response = responseMessage[1];
                if (response != null && responseMessage.Length < 2)
                {

                    DomainEvents.Raise<Events.SignalInpatientAdmissionChanged>(new SignalInpatientAdmissionChanged() { InpatientAdmissionId = message.AdmissionId.ToString(CultureInfo.InvariantCulture), WardLocationId = message.WardLocationId, Action= Shared.Signals.InpatientAdmissionAction.Discharge });

                    DomainEvents.Raise<ADTActionTakenTrackSensitivePatient>(new Events.ADTActionTakenTrackSensitivePatient()
                    {
                        PatientId = message.PatientId
                    });

                    bus.Reply(new MessageResponse(message.MessageId, response, ResponseType.Success, null));
                }
                else
                {
                    // The else branch is reached only when there are at least two pieces, so index
                    // 1 always exists here.
                    bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Failure, responseMessage[1]));
                }
            }
        }
    }
}
