/*
 * Checks a patient out of an appointment through the clinic and replies. The user in the request
 * context, if any, is loaded and passed along. The clinic returns the checked-out appointment's
 * id, which decides whether the reply carries an id and whether the checked-out event is raised.
 * The clinic is saved before either reply. A missing ClinicId gives a success reply with a null id
 * and no checkout.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Domain.Services;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Events;
using System;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class CheckOutAppointmentHandler : IMessageHandler<CheckoutAppointment>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;
        readonly RequestContext context;
        readonly AppointmentQueryService appointmentQueryService;

        public CheckOutAppointmentHandler(IDomainRepository repository, IBus bus, RequestContext context, AppointmentQueryService appointmentQueryService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.appointmentQueryService = appointmentQueryService;
        }

        public void Handle(CheckoutAppointment message)
        {
            Domain.Clinic clinic = string.IsNullOrEmpty(message.ClinicId) ? null : repository.GetById<Domain.Clinic>(long.Parse(message.ClinicId));
            // context.User is nullable, and the string form of its value is the person id; with no
            // user, null is passed to CheckOutAppointment.
            Person user = context.User != null ? repository.LoadById<Person>(context.User.Value.ToString()) : null;

            if (clinic != null)
            {
                // An unprivileged user gets the UserIsNotPrivileged error.
                if (!clinic.IsUserPrivileged(appointmentQueryService, context))
                {
                    DomainEvents.Raise(new UserIsNotPrivileged());
                    return;
                }

                // Convert.ToInt64 maps a null PatientId to 0.
                var pId = Convert.ToInt64(message.PatientId);
                var apptId = clinic.CheckOutAppointment(appointmentQueryService, pId, message.AppointmentDateTime, message.CheckOutTime, message.OtherInfo, message.ProviderId, user);
                // The clinic is saved whether or not an appointment id came back.
                repository.SaveChanges(clinic);
                if (apptId != null)
                {
                    // The reply carries the id returned by the clinic, while the event below uses
                    // message.AppointmentId.
                    bus.Reply(new MessageResponse(message.MessageId, apptId.Id, ResponseType.Success));
                    //Raise the appointment checked out event.
                    DomainEvents.Raise<PatientAppointmentCheckedOut>(new PatientAppointmentCheckedOut
                    {
                        AppointmentId = message.AppointmentId,
                        ClinicId = message.ClinicId,
                        PatientId = message.PatientId,
                        AppointmentDateTime = message.AppointmentDateTime
                    });
                }
                else
                {
                    // A null result still replies Success, but with no id and no event.
                    bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
                }
            }
            else
            {
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
            }
        }
    }
}
