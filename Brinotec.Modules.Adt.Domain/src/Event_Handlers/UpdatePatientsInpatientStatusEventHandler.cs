/*
 * Applies an UpdatePatientsInpatientStatus event to the ADT patient it names. It resolves each
 * referenced id through the domain repository, applies the event's flags in a fixed order and
 * saves the patient. A zero long id, or a null or empty string id, means no reference and resolves
 * to null. Later steps override earlier ones, so when several flags are set together, the order of
 * the checks decides the outcome.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class UpdatePatientsInpatientStatusEventHandler : IEventHandler<UpdatePatientsInpatientStatus>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public UpdatePatientsInpatientStatusEventHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(UpdatePatientsInpatientStatus args)
        {
            // Every reference is resolved before the patient check. The patient comes from GetById
            // and the rest come from LoadById.
            var patient = args.PatientId != 0 ? repository.GetById<ADTPatientEntity>(args.PatientId) : null;
            var transfer = args.PatientTransferId != 0 ? repository.LoadById<PatientTransferEntity>(args.PatientTransferId) : null;

            var roomBed = args.RoomBedId != 0 ? repository.LoadById<RoomBed>(args.RoomBedId) : null;
            var adtCurrentAdmission = args.PatientAdmissionId != 0 ? repository.LoadById<PatientAdmissionEntity>(args.PatientAdmissionId) : null;
            var treatingSpecialty = !string.IsNullOrEmpty(args.TreatingSpecialtyId) ? repository.LoadById<FacilityTreatingSpecialty>(args.TreatingSpecialtyId) : null;
            var admittingProvider = !string.IsNullOrEmpty(args.AdmittingProviderId) ? repository.LoadById<Person>(args.AdmittingProviderId) : null;
            var attendingProvider = !string.IsNullOrEmpty(args.AttendingProviderId) ? repository.LoadById<Person>(args.AttendingProviderId) : null;
            var condition = !string.IsNullOrEmpty(args.ConditionId) ? repository.LoadById<Condition>(args.ConditionId) : null;
            // With no patient, the event is dropped and nothing is saved.
            if (patient == null)
            {
                return;
            }

            if (args.UpdateCurrentMovement)
            {
                patient.UpdateCurrentMovement(transfer);
            }

            if (args.UpdateCurrentRoom)
            {
                patient.UpdateCurrentRoom(roomBed);
            }

            if (args.IsPatientDischarged)
            {
                patient.UpdateCurrentAdmission(null);
            }
            // Runs after the movement, room and discharge steps, so a cancellation clears whatever
            // they set. For example, with UpdateCurrentRoom true, RoomBedId 7 and
            // IsAdmissionCancelled true, the patient ends with no current room.
            if (args.IsAdmissionCancelled)
            {
                patient.UpdateCurrentMovement(null);
                patient.UpdateCurrentRoom(null);
                patient.UpdateCondition(null);
                patient.UpdateCurrentAdmission(null);
            }

            // An admission sets all seven fields and passes null for any id that is 0 or empty, so
            // it can clear values as well. It runs last, so it overrides a cancellation flagged in
            // the same event.
            if (args.IsAdmission)
            {
                // Loads the same id that transfer was loaded from above, so this has the same
                // result as passing transfer.
                var patientTransfer = args.PatientTransferId != 0 ? repository.LoadById<PatientTransferEntity>(args.PatientTransferId) : null;
                patient.UpdateCurrentMovement(patientTransfer);
                patient.UpdateCurrentRoom(roomBed);
                patient.UpdateCondition(condition);
                patient.UpdateCurrentAdmission(adtCurrentAdmission);
                patient.UpdateTreatingSpecialty(treatingSpecialty);
                patient.UpdateAdmittingProvider(admittingProvider);
                patient.UpdateAttendingPhysician(attendingProvider);
            }
            else
            {
                // Outside an admission, the attending physician and treating specialty change only
                // when the event names them; a missing id never clears them here.
                if (attendingProvider != null)
                {
                    patient.UpdateAttendingPhysician(attendingProvider);
                }
                if (treatingSpecialty != null)
                {
                    patient.UpdateTreatingSpecialty(treatingSpecialty);
                }
            }

            repository.SaveChanges(patient);
        }
    }
}
