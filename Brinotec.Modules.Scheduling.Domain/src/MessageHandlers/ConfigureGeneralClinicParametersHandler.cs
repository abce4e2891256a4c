/*
 * Applies the general clinic settings in a ConfigureGeneralClinicParameters request to a clinic
 * and its configuration. Eight related entities are looked up first, each left null when its id is
 * empty. These lookups sit outside the try, so their failures leave without a reply. Inside the
 * try, the clinic's own fields change, resource users are updated only when the prohibit-access
 * flag changes, and the configuration takes the rest. An event, the save and a success reply
 * follow, and errors become conflict, update-failed or unknown Failure replies.
 */
using Brinotec.Common;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using System;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class ConfigureGeneralClinicParametersHandler : IMessageHandler<ConfigureGeneralClinicParameters>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;
        readonly ISchedulingService schedulingService;

        public ConfigureGeneralClinicParametersHandler(IDomainRepository repository, IBus bus, ISchedulingService schedulingService)
        {
            this.repository = repository;
            this.bus = bus;
            this.schedulingService = schedulingService;
        }

        public void Handle(ConfigureGeneralClinicParameters message)
        {
            // Only the clinic and institution ids are converted to long; the other ids go to
            // GetById as strings.
            Domain.Clinic clinic = repository.GetById<Domain.Clinic>(Convert.ToInt64(message.ClinicId));
            ClinicStop creditStopCode = string.IsNullOrEmpty(message.CreditStopCodeId) ? null : repository.GetById<ClinicStop>(message.CreditStopCodeId);
            MedicalCenterDivision division = string.IsNullOrEmpty(message.DivisionId) ? null : repository.GetById<MedicalCenterDivision>(message.DivisionId);
            Institution institution = string.IsNullOrEmpty(message.InstitutionId) ? null : repository.GetById<Institution>(Convert.ToInt64(message.InstitutionId));
            HospitalLocation hospitalLocation = string.IsNullOrEmpty(message.PrincipalClinicId) ? null : repository.GetById<HospitalLocation>(message.PrincipalClinicId);
            HospitalLocationService service = string.IsNullOrEmpty(message.ServiceId) ? null : repository.GetById<HospitalLocationService>(message.ServiceId);
            ClinicStop stopCode = string.IsNullOrEmpty(message.StopCodeId) ? null : repository.GetById<ClinicStop>(message.StopCodeId);
            FacilityTreatingSpecialty treatingSpecialty = string.IsNullOrEmpty(message.TreatingSpecialtyId) ? null : repository.GetById<FacilityTreatingSpecialty>(message.TreatingSpecialtyId);

            try
            {
                // Name, abbreviation, telephone and the multiple-codes flag are set on the clinic
                // itself, apart from its ClinicConfiguration.
                clinic.ChangeGeneralConfiguration(message.Name, message.Abbreviation, message.Telephone, message.MultipleClinicCodesUsed,
                    schedulingService);

                // This comparison must run before ClinicConfiguration.ChangeGeneralConfiguration
                // below stores the new flag. Afterwards the two values would match and the
                // resource users would not be updated. For example, stored false and requested
                // true calls ProhibitAccessToResourceUsers(true), while equal values skip the
                // call.
                if (message.ProhibitAccessToClinic != clinic.ClinicConfiguration.ProhibitAccessToClinic)
                {
                    clinic.Resource.ProhibitAccessToResourceUsers(message.ProhibitAccessToClinic.Value);
                }

                clinic.ClinicConfiguration.ChangeGeneralConfiguration(message.PhysicalLocation, message.ProhibitAccessToClinic,
                    message.NonCountClinic, message.IncludeOnFileRoomLists, message.ClinicMeetsAtThisFacility, message.InactivateDate,
                    message.ReactivateDate, creditStopCode, hospitalLocation, treatingSpecialty, division, institution, stopCode, service);

                // Only ClinicId is set on this event; ResourceId is left unset.
                DomainEvents.Raise(new ClinicConfigurationChanged
                {
                    ClinicId = message.ClinicId
                });
                repository.SaveChanges(clinic);
                // The success reply carries no entity id.
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success, null));
            }
            catch (Exception ex)
            {
                // Failures reply Failure with the error code, so the command service rolls back.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(NHibernate.Cache.Extensions.Exceptions.RowLockingException))
                {
                    // The inner exception's type must match exactly, and the reply carries no
                    // message id, only the code.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.RecordUpdateConflict.ToString()));
                }
                else if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                {
                    // Any inner exception deriving from ADOException maps to RecordUpdateFailed,
                    // though ADOException itself does not.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.RecordUpdateFailed.ToString()));
                }
                else
                {
                    // Everything else, including exceptions with no inner exception, becomes
                    // Unknown.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.Unknown.ToString()));
                }
            }
        }
    }
}
