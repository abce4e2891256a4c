/*
 * Handles a request to change an existing Garralin ADT parameter set. It checks the two required
 * ids, loads the stored parameters and every referenced entity from the repository, and writes all
 * values back through SetupParameters. It then saves the entity and replies on the bus with its
 * id. Optional references are looked up only when their id is supplied; otherwise null is passed
 * on. Failures inside the save-and-reply block become error replies whose code depends on the
 * inner exception. Exceptions thrown earlier, including those from validation and lookups, leave
 * the method uncaught.
 */
namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    using System;
    using Common.Messages;
    using Brinotec.Modules.Adt.Domain.Domain;
    using NHibernate.Cache.Extensions.Exceptions;
    using NHibernate;
    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;
    using Messages;
    using Brinotec.Common.Constants;
    using Brinotec.Common.Models;


    /// <summary>
    ///     Handles messages that change the GARRALIN ADT parameters.
    /// </summary>
    public class ChangeGarralinAdtParametersHandler : IMessageHandler<ChangeGarralinAdtParameters>
    {
        /// <summary>
        /// Repository used both to load the parameter set and its references and to persist the
        /// changed entity.
        /// </summary>
        private readonly IDomainRepository repository;
        /// <summary>
        /// Bus used only to reply to the sender, whether with success or with an error code.
        /// </summary>
        private readonly IBus bus;
        public ChangeGarralinAdtParametersHandler(
            IDomainRepository repository,
            IBus bus)
        {
            this.bus = bus;
            this.repository = repository;
        }

        /// <summary>
        ///    Modifies current Garralin Parameters
        /// </summary>
        /// <param name="message"> Message content </param>
        public void Handle(ChangeGarralinAdtParameters message)
        {
            // DivisionId is a string in this message, so a null or empty value is rejected before
            // any lookup.
            if (string.IsNullOrEmpty(message.DivisionId))
            {
                throw new ArgumentNullException();
            }
            // Zero or negative ids are rejected, so a lookup is never made with a non-positive
            // key.
            if (message.GarralinAdtParametersId <= 0)
            {
                throw new ArgumentNullException();
            }
            // The existing entity is changed in place rather than replaced, so its Id stays the
            // same across the update.
            var garralinAdtParameters = this.repository.GetById<GarralinAdtParametersEntity>(message.GarralinAdtParametersId);
            var medicalDivision = this.repository.GetById<MedicalCenterDivision>(message.DivisionId);
            // A null, empty or whitespace-only id counts as absent, and null is passed to
            // SetupParameters instead of a location.
            var admissionRequestClinic = string.IsNullOrWhiteSpace(message.AdmissionRequestClinicId) ? null : this.repository.GetById<HospitalLocation>(message.AdmissionRequestClinicId);
            // This reference uses a numeric id, so "absent" means zero or less rather than a blank
            // string.
            var defaultAdmissionRequest = message.ClinicalRecordBriefFormatId > 0 ? this.repository.GetById<Shared.Models.AdtForms>(message.ClinicalRecordBriefFormatId) : null;
            var finalAsheetDefault = string.IsNullOrWhiteSpace(message.FinalASheetDefaultId) ? null : this.repository.GetById<Shared.Models.FinalASheetDefault>(message.FinalASheetDefaultId);
            var daySurgeryHospitalLocation = string.IsNullOrWhiteSpace(message.DaySurgeryHospitalLocationId) ? null : this.repository.GetById<HospitalLocation>(message.DaySurgeryHospitalLocationId);
            // Arguments are positional, so their order must match the SetupParameters signature
            // exactly; swapping two values of the same type would still compile.
            garralinAdtParameters.SetupParameters(medicalDivision, admissionRequestClinic, defaultAdmissionRequest, finalAsheetDefault, daySurgeryHospitalLocation, message.DaysToDelinquency, message.CensusLockoutDays, message.MinimumAgeForAdultPatients, message.RequestChartAtAdmission, message.UseLocatorCards, message.CreateIncompleteChartAtDischarge, message.BillPrepTracked, message.TransferInBulletin, message.AdmitAfterDischargeBulletin, message.ReadmissionBulletin, message.ReadmitWithin24HoursBulletin, message.Admission24HoursBulletin, message.AdmissionDeletedBulletin, message.IcuTransferBulletin, message.ReturnToIcuBulletin, message.TransferOutBulletin, message.AmaDischargeBulletin, message.InpatientDeathBulletin, message.DaySurgeryPatientsInIce, message.DateChartRecievedInIce, message.DateChartTaggedUsedInIce, message.DateInsuranceIdentified, message.ReadyToCodeDateInIce, message.DateChartCodedUsedInIce, message.DateBillPrepUsedInIce, message.DateBilledUsedInIce, message.TimeLengthOfReadmission, message.TimeLengthForAdmitDs, message.TimeLengthForReturnToIcu);
            // Only the save and the success reply are guarded; everything above runs outside this
            // block.
            try
                {                
                    this.repository.SaveChanges(garralinAdtParameters);
                    // The success reply echoes the request's MessageId so the sender can correlate
                    // it, and carries the entity id as text.
                    this.bus.Reply(new MessageResponse(message.MessageId, garralinAdtParameters.Id.ToString()));
                }
                catch (Exception exception)
                {
                    // Error replies carry no message id. Here the inner exception must be exactly
                    // RowLockingException; a derived type would not match this test.
                    if (exception.InnerException != null && exception.InnerException.GetType() == typeof(RowLockingException))
                    {
                       this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainUnderLockingReplicationInProcess.ToString()));
                    }
                    else
                    {
                        if (exception.InnerException != null)
                        {
                            // The text is upper-cased first, so the match ignores case; for
                            // example, an inner message "Cannot acquire lock on row" maps to the
                            // locking code.
                            if (exception.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || exception.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                            {
                                this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainUnderLockingReplicationInProcess.ToString()));
                                // Returning here stops the ADO check below from sending a second
                                // reply for the same failure.
                                return;
                            }
                        }
                        // IsSubclassOf is false for ADOException itself, so only derived types get
                        // the database code; a plain ADOException falls through to the repository
                        // code.
                        if (exception.InnerException != null && exception.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                        {
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.CommonErrorDataBaseException.ToString()));
                        }
                        else
                        {
                            // Catch-all case, which also covers exceptions that have no inner
                            // exception at all.
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainRepositoryException.ToString()));
                        }
                    }
                }
            
        }
    }
}
