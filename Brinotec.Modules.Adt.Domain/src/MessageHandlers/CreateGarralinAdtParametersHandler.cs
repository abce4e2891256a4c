/*
 * Handles a request to create a Garralin ADT parameter set. It builds a new entity and resolves
 * the division and optional references through the repository. It fills the entity through
 * SetupParameters, saves it, and replies with its id. Unlike the change handler, nothing here is
 * caught, so a failing lookup or save propagates and no reply is sent.
 */
namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    using System;
    using Common.Messages;
    using Brinotec.Modules.Adt.Domain.Domain;
    using Infrastructure.Core;
    using Infrastructure.Repository;
    using Messages;
    using Brinotec.Common.Models;


    /// <summary>
    ///     Handles messages that create GARRALIN ADT parameters.
    /// </summary>
    public class CreateGarralinAdtParametersHandler : IMessageHandler<CreateGarralinAdtParameters>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public CreateGarralinAdtParametersHandler(
            IDomainRepository repository,
            IBus bus)
        {
            this.bus = bus;
            this.repository = repository;
        }

        /// <summary>
        ///    Creates Garralin Parameters
        /// </summary>
        /// <param name="message"> Message content </param>
        public void Handle(CreateGarralinAdtParameters message)
        {
            // DivisionId is numeric in this message; zero or negative values are rejected.
            if (message.DivisionId <= 0)
            {
                throw new ArgumentNullException();
            }
            // A fresh entity is filled and saved; no existing parameter set is read or checked for
            // first.
            var garralinAdtParameters = new GarralinAdtParametersEntity();
            // The numeric DivisionId is converted to text because the division is looked up by a
            // string key; for example, 12 becomes "12".
            var medicalDivision = this.repository.GetById<MedicalCenterDivision>(message.DivisionId.ToString());
            var admissionRequestClinic = string.IsNullOrWhiteSpace(message.AdmissionRequestClinicId) ? null : this.repository.GetById<HospitalLocation>(message.AdmissionRequestClinicId);
            // Zero or less means no format, and null is passed on.
            var defaultAdmissionRequest = message.ClinicalRecordBriefFormatId > 0 ? this.repository.GetById<Shared.Models.AdtForms>(message.ClinicalRecordBriefFormatId) : null;
            var finalAsheetDefault = string.IsNullOrWhiteSpace(message.FinalASheetDefaultId) ? null : this.repository.GetById<Shared.Models.FinalASheetDefault>(message.FinalASheetDefaultId);
            var daySurgeryHospitalLocation = string.IsNullOrWhiteSpace(message.DaySurgeryHospitalLocationId) ? null : this.repository.GetById<HospitalLocation>(message.DaySurgeryHospitalLocationId);
            // Positional arguments in the same order as the change handler; they must match the
            // SetupParameters signature.
            garralinAdtParameters.SetupParameters(medicalDivision, admissionRequestClinic, defaultAdmissionRequest, finalAsheetDefault, daySurgeryHospitalLocation, message.DaysToDelinquency, message.CensusLockoutDays, message.MinimumAgeForAdultPatients, message.RequestChartAtAdmission, message.UseLocatorCards, message.CreateIncompleteChartAtDischarge, message.BillPrepTracked, message.TransferInBulletin, message.AdmitAfterDischargeBulletin, message.ReadmissionBulletin, message.ReadmitWithin24HoursBulletin, message.Admission24HoursBulletin, message.AdmissionDeletedBulletin, message.IcuTransferBulletin, message.ReturnToIcuBulletin, message.TransferOutBulletin, message.AmaDischargeBulletin, message.InpatientDeathBulletin, message.DaySurgeryPatientsInIce, message.DateChartRecievedInIce, message.DateChartTaggedUsedInIce, message.DateInsuranceIdentified, message.ReadyToCodeDateInIce, message.DateChartCodedUsedInIce, message.DateBillPrepUsedInIce, message.DateBilledUsedInIce, message.TimeLengthOfReadmission, message.TimeLengthForAdmitDs, message.TimeLengthForReturnToIcu);
            this.repository.SaveChanges(garralinAdtParameters);
            // Id is read after SaveChanges, so the reply carries whatever value the entity holds
            // once the save has run.
            this.bus.Reply(new MessageResponse(message.MessageId, garralinAdtParameters.Id.ToString()));
        }
    }
}
