/*
 * Handles removal of a patient's insurance category sequence entry. It passes the patient id, the
 * effective date of priority and the category id to the category sequence service. It then replies
 * Ok with the id the service returns, doing no lookup or validation of its own.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class RemoveCategorySequenceHandler : IMessageHandler<RemoveCategorySequence>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IPatientInsuranceCategorySequenceService insuranceCategorySequenceService;

        public RemoveCategorySequenceHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientInsuranceCategorySequenceService insuranceCategorySequenceService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.insuranceCategorySequenceService = insuranceCategorySequenceService;
        }

        public void Handle(RemoveCategorySequence message)
        {
            // Unlike the add handler, no user from the request context is passed here, although
            // the context is injected.
            var id = insuranceCategorySequenceService.RemoveCategorySequence(
                                                        patientId: message.PatientId,
                                                        effectiveDateOfPriority: message.EffectiveDateOfPriority,
                                                        categoryId: message.CategoryId);
            // The response payload is exactly the id string returned by the service.
            var response = new MessageResponse(message.MessageId, id, ResponseType.Ok, null);
            bus.Reply(response);
        }



    }
}
