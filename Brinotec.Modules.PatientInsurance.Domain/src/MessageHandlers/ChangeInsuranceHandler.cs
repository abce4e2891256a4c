/*
 * Updates an existing insurer's details from a ChangeInsurance message and reports the outcome on
 * the bus. Handle first resolves every referenced lookup (states, insurer type, type of insurer,
 * billing status, screen display, status) through the query repository. It then asks
 * IPatientInsurance for a name clash, raising InsurerAlreadyExist on a match, and copies the
 * message fields onto the insurer. Only the save and the success reply sit inside the try block,
 * so save failures become Fault replies carrying a CommonErrorCodes value.
 */
#region

using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Services;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientInsurance.Domain.Events;
using System.Linq;
using NHibernate.Cache;
using NHibernate;
using Brinotec.Common.Constants;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeInsuranceHandler :
        IMessageHandler<ChangeInsurance>
    {
        private readonly IQueryRepository queryRepository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;
        public ChangeInsuranceHandler(IQueryRepository queryRepository
                                           , IBus bus
                                           , IPatientInsurance patientInsurance)
        {
            this.queryRepository = queryRepository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
        }

        public void Handle(ChangeInsurance message)
        {
            // InsuranceId must be numeric text; long.Parse throws before any lookup when it is
            // not.
            var insurerId = long.Parse(message.InsuranceId);
            var insurer = queryRepository.Query<Common.Models.Insurer>().FirstOrDefault(x => x.ID == insurerId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : queryRepository.Query<Common.Models.State>().FirstOrDefault(x => x.Id == message.StateId);
            var billingState = string.IsNullOrEmpty(message.BillingStateId) ? null : queryRepository.Query<Common.Models.State>().FirstOrDefault(x => x.Id == message.BillingStateId);
            var insurerType = string.IsNullOrEmpty(message.InsurerTypeId) ? null : queryRepository.Query<Common.Models.InsurerType>().FirstOrDefault(x => x.Id == message.InsurerTypeId);
            // The message carries no id for TypeOfInsurer, so it is found by the Code of the
            // resolved InsurerType and is null whenever the insurer type is.
            var type = insurerType != null ? queryRepository.Query<Common.Models.TypeOfInsurer>().FirstOrDefault(x => x.Code == insurerType.Code) : null;
            var rxBillingStatus = string.IsNullOrEmpty(message.RxBillingStatusId) ? null : queryRepository.Query<Common.Models.RxBillingStatus>().FirstOrDefault(x => x.Id == message.RxBillingStatusId);
            var screenDisplay = string.IsNullOrEmpty(message.ScreenDisplayId) ? null : queryRepository.Query<Common.Models.InsurerScreenDisplay>().FirstOrDefault(x => x.Id == message.ScreenDisplayId);
            var status = string.IsNullOrEmpty(message.StatusId) ? null : queryRepository.Query<Common.Models.InsurerStatus>().FirstOrDefault(x => x.Id == message.StatusId);

            // IsInsurerExist is given the new name together with this insurer's ID, and a match
            // raises InsurerAlreadyExist.
            if (patientInsurance.IsInsurerExist(message.Name, insurer.ID))
            {
                DomainEvents.Raise(new InsurerAlreadyExist());
            }

            insurer.Name = message.Name;
            insurer.LongName = message.LongName;
            insurer.Phone = message.Phone;
            insurer.ContactPerson = message.ContactPerson;

            insurer.NetworkProvider = message.NetworkProvider;
            insurer.MedicaidCoverageRequired = message.MedicaidCoverageRequired;
            insurer.MedicaidRateCodeRequired = message.MedicaidRateCodeRequired;
            insurer.PlanNameRequired = message.PlanNameRequired;

            // A lookup that resolved to null, including one whose id was empty, clears the
            // matching insurer reference; the old value is not kept.
            insurer.InsurerType = insurerType;
            insurer.TypeOfInsurer = type;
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
            try
            {
                queryRepository.SaveChanges(insurer);
                // ResponseType is Fault only when the ID's string form is empty; otherwise the
                // reply is Ok with that string as the result id.
                var response = new MessageResponse(message.MessageId, insurer.ID.ToString(), string.IsNullOrEmpty(insurer.ID.ToString()) ? ResponseType.Fault : ResponseType.Ok);
                bus.Reply(response);
            }
            catch (Exception ex)
            {
                // Failures are sorted by the inner exception. A RowLockingException, or a message
                // that contains "CANNOT ACQUIRE LOCK" or "LOCKING CONFLICT" once upper-cased,
                // gives ConcurrencyError, so "Locking conflict detected" matches on the second
                // phrase. A strict subclass of ADOException gives DatabaseConnectionError.
                // Anything else gives UnknownException, including no inner exception or one that
                // is exactly ADOException.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(NHibernate.Cache.Extensions.Exceptions.RowLockingException))
                {
                    // The concurrency and database fault replies carry no message id; only the
                    // UnknownException reply echoes message.MessageId.
                    bus.Reply((new MessageResponse(null, null, ResponseType.Fault, CommonErrorCodes.ConcurrencyError.ToString())));
                }
                else if (ex.InnerException !=null && !string.IsNullOrEmpty(ex.InnerException.Message)
                    && (ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))){
                    bus.Reply((new MessageResponse(null, null, ResponseType.Fault, CommonErrorCodes.ConcurrencyError.ToString())));
                }
                else if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                {
                    bus.Reply((new MessageResponse(null, null, ResponseType.Fault, CommonErrorCodes.DatabaseConnectionError.ToString())));
                }
                else
                {
                    bus.Reply((new MessageResponse(message.MessageId, null, ResponseType.Fault, CommonErrorCodes.UnknownException.ToString())));
                }
            }
        }
    }
}
