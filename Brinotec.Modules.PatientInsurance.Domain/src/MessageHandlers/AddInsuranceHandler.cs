/*
 * Creates a new insurer from an AddInsurance message. Optional IDs for the states, insurer type,
 * Rx billing status, screen display and status are each resolved through the query repository,
 * giving null for an empty ID or for no match. The type of insurer is not looked up by ID but
 * matched on the insurer type's Code. A duplicate-name check through the insurance service may
 * raise InsurerAlreadyExist; then the fields are copied, the insurer is saved and a reply is sent.
 */
using System.Linq;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Events;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using InsurerAlreadyExist = Brinotec.Modules.PatientInsurance.Domain.Events.InsurerAlreadyExist;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddInsuranceHandler : IMessageHandler<AddInsurance>
    {
        private readonly IQueryRepository queryRepository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;

        public AddInsuranceHandler(IQueryRepository queryRepository, IBus bus, IPatientInsurance patientInsurance)
        {
            this.queryRepository = queryRepository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
        }

        public void Handle(AddInsurance message)
        {
            var insurer = new Insurer();
            // FirstOrDefault yields null when no row has the ID, so an unknown ID ends up as a
            // null reference on the insurer rather than as an error.
            var state = string.IsNullOrEmpty(message.StateId) ? null : queryRepository.Query<State>().FirstOrDefault(x => x.Id == message.StateId);
            var billingState = string.IsNullOrEmpty(message.BillingStateId) ? null : queryRepository.Query<State>().FirstOrDefault(x => x.Id == message.BillingStateId);
            var insurerType = string.IsNullOrEmpty(message.InsurerTypeId) ? null : queryRepository.Query<InsurerType>().FirstOrDefault(x => x.Id == message.InsurerTypeId);
            // Depends on insurerType: with no insurer type there is no code to match, so
            // typeOfInsurer is null too; otherwise the first TypeOfInsurer sharing its Code is
            // used.
            var typeOfInsurer = insurerType != null ? queryRepository.Query<TypeOfInsurer>().FirstOrDefault(x => x.Code == insurerType.Code) : null;
            var rxBillingStatus = string.IsNullOrEmpty(message.RxBillingStatusId) ? null : queryRepository.Query<RxBillingStatus>().FirstOrDefault(x => x.Id == message.RxBillingStatusId);
            var screenDisplay = string.IsNullOrEmpty(message.ScreenDisplayId) ? null : queryRepository.Query<InsurerScreenDisplay>().FirstOrDefault(x => x.Id == message.ScreenDisplayId);
            var status = string.IsNullOrEmpty(message.StatusId) ? null : queryRepository.Query<InsurerStatus>().FirstOrDefault(x => x.Id == message.StatusId);

            // The name is checked together with the new, still unsaved insurer's ID. Raising the
            // event does not stop this method unless the raise throws; otherwise the insurer is
            // still built and saved.
            if (patientInsurance.IsInsurerExist(message.Name, insurer.ID))
            {
                DomainEvents.Raise(new InsurerAlreadyExist { });
            }
            insurer.Name = message.Name;
            insurer.LongName = message.LongName;
            insurer.Phone = message.Phone;
            insurer.ContactPerson = message.ContactPerson;
            insurer.NetworkProvider = message.NetworkProvider;
            insurer.MedicaidCoverageRequired = message.MedicaidCoverageRequired;
            insurer.MedicaidRateCodeRequired = message.MedicaidRateCodeRequired;
            insurer.PlanNameRequired = message.PlanNameRequired;

            insurer.InsurerType = insurerType;
            insurer.TypeOfInsurer = typeOfInsurer;
            insurer.Status = status;
            insurer.ScreenDisplay = screenDisplay;

            insurer.RxBillingStatus = rxBillingStatus;
            insurer.Street = message.Street;
            insurer.City = message.City;
            insurer.State = state;
            insurer.Zip = message.Zip;
            insurer.BillingOffice = message.BillingOffice;
            insurer.BillingStreet = message.BillingStreet;
            insurer.BillingCity = message.BillingCity;
            insurer.BillingState = billingState;
            insurer.BillingZip = message.BillingZip;

            queryRepository.SaveChanges(insurer);

            // Error is chosen only when the ID's string form is empty; any other ID gives Success.
            var response = new MessageResponse(message.MessageId, insurer.ID.ToString(), string.IsNullOrEmpty(insurer.ID.ToString()) ? ResponseType.Error : ResponseType.Success, null);

            bus.Reply(response);
        }
    }
}
