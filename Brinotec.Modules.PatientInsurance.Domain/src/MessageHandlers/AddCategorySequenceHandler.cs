/*
 * Handles a request to add an insurance category sequence entry for a patient. It passes the
 * message's fields, plus the current request user, to the category sequence service, then replies
 * Ok with the id the service returns. The handler itself only maps fields and replies, with no
 * lookup or validation of its own. An exception thrown by the service propagates out of Handle, so
 * no reply is sent in that case.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddCategorySequenceHandler : IMessageHandler<AddCategorySequence>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        /// <summary>
        /// Request-scoped context; its User, turned into a string, is passed to the service as the
        /// user argument.
        /// </summary>
        private readonly RequestContext context;
        private readonly IPatientInsuranceCategorySequenceService insuranceCategorySequenceService;

        public AddCategorySequenceHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientInsuranceCategorySequenceService insuranceCategorySequenceService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.insuranceCategorySequenceService = insuranceCategorySequenceService;
        }

        public void Handle(AddCategorySequence message)
        {
            // Named arguments map message fields one to one. The message property feeding
            // coverageType is spelled CovergaeType. DeletePrevious is passed through unchanged for
            // the service to act on.
            var id = insuranceCategorySequenceService.AddCategorySequence(
                                                        patientId: message.PatientId,
                                                        insurerId: message.InsurerId,
                                                        categoryId: message.CategoryId,
                                                        effectiveDateOfPriority: message.EffectiveDateOfPriority,
                                                        eligStartDate: message.EligStartDate,
                                                        eligEndDate: message.EligEndDate,
                                                        user: context.User.ToString(),
                                                        priority: message.Priority,
                                                        coverageType: message.CovergaeType,
                                                        policyNumber: message.PolicyNumber,
                                                        policyHolder: message.PolicyHolder,
                                                        planId: message.PlanId,
                                                        recordPtr: message.RecordPtr,
                                                        deletePrevious: message.DeletePrevious);
            // The id string from the service goes back unchanged as the response payload.
            var response = new MessageResponse(message.MessageId, id, ResponseType.Ok, null);
            bus.Reply(response);
        }



    }
}
