/*
 * Holds one inpatient admission and the list of movement records (PatientTransferEntity) made
 * during it. Methods that create a record build it from a FacilityMovementType, either passed in
 * or fetched from IADTService, copy that type's TransactionType and MovementType onto it, append
 * it to PatientTransfers and return it. DischargePatient, SwitchBed, WardTransfer, ProviderChange
 * and SpecialtyChange do nothing once DischargeCheckOutMovement is set. The update methods find
 * one record by Id, change the fields whose arguments differ, stamp LastEditedBy/LastEditedOn and
 * report whether anything changed. A missing record or an occupied bed is reported through
 * DomainEvents, together with a null or false return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.Domain
{
    /// <summary>
    /// Aggregate root keyed by long, with PatientTransfers as its child collection; every record
    /// added here gets Admission = this, so each record can reach back to its admission.
    /// </summary>
    public class PatientAdmissionEntity : AggregateRoot<long>
    {
        /// <summary>
        /// Starts PatientTransfers as an empty list so the Add calls and LINQ queries below never
        /// run on null; assigning the property later replaces this list.
        /// </summary>
        public PatientAdmissionEntity()
        {
            PatientTransfers = new List<PatientTransferEntity>();
        }

        public virtual DateTime AdmissionDateTime { get; set; }
        public virtual MasMovementTransactionType Transaction { get; set; }

        public virtual ADTPatientEntity Patient
        {
            get;
            set;
        }

        public virtual FacilityMovementType TypeOfMovement { get; set; }
        public virtual Ward WardLocation { get; set; }
        public virtual RoomBed RoomBed { get; set; }
        public virtual string ShortDiagnosis { get; set; }
        /// <summary>
        /// Expected to hold this admission's own Id; DoesAdmissionCheckInMovementMatchAdmissionId
        /// copies Id into it whenever the two differ.
        /// </summary>
        public virtual long AdmissionCheckInMovement { get; set; }
        public virtual MasMovementType MasMovementType { get; set; }
        public virtual long AsihSequence { get; set; }
        /// <summary>
        /// Stored as 1 or 0; UpdatePatientAdmission converts its bool argument into this form.
        /// </summary>
        public virtual int ScheduledAdmission { get; set; }
        /// <summary>
        /// 1 when excluded from the facility directory, 0 otherwise; UpdatePatientAdmission sets
        /// FacilityDirectoryTimeStamp and FacilityDirectoryUser only when this value actually
        /// flips.
        /// </summary>
        public virtual int FacilityDirectoryExclusion { get; set; }
        public virtual DateTime FacilityDirectoryTimeStamp { get; set; }
        public virtual Person FacilityDirectoryUser { get; set; }
        public virtual Person EnteredBy { get; set; }
        public virtual DateTime EnteredOn { get; set; }
        public virtual Person LastEditedBy { get; set; }
        public virtual DateTime LastEditedOn { get; set; }
        public virtual AdmissionTypeUb04 AdmissionTypeUb04 { get; set; }
        public virtual AdmissionSource AdmissionSourceUb04 { get; set; }
        /// <summary>
        /// Null while the admission is open; once it holds a value the guarded methods return null
        /// or false without changing anything. No method in this class assigns it.
        /// </summary>
        public virtual long? DischargeCheckOutMovement { get; set; }
        public virtual IList<PatientTransferEntity> PatientTransfers { get; set; }
        public virtual TransferFacility TransferFacility { get; set; }
        public virtual string Diagnosis { get; set; }

        /// <summary>
        /// Adds a provider/specialty change record using the patient passed in rather than the
        /// Patient property, and records admitting, attending and referring providers. It has no
        /// discharge check, so it adds a record even after DischargeCheckOutMovement is set.
        /// </summary>
        public virtual PatientTransferEntity AdmissionProviderSpecailtyChange(IADTService service,
                                                                              ADTPatientEntity patient,
                                                                              DateTime datetime,
                                                                              Person admittingProvider,
                                                                              Person attendingPhysician,
                                                                              string referringProvider,
                                                                              FacilityTreatingSpecialty
                                                                                  facilityTreatingSpecialty, Person user)
        {
            FacilityMovementType movementType = service.GetProviderSpecialtyChangeMovementType();

            // RelatedPhysicalMovement is one more than the service's GetLastMovementIen value,
            // e.g. 41 gives 42; the attending physician fills both PrimaryPhysician and
            // AttendingPhysician.
            PatientTransferEntity patientTransfer = new PatientTransferEntity
            {
                Admission = this,
                TransferDateTime = datetime,
                Transaction = movementType.TransactionType,
                Patient = patient,
                TypeOfMovement = movementType,
                PrimaryPhysician = attendingPhysician,
                FacilityTreatingSpecialty = facilityTreatingSpecialty,
                MasMovementType = movementType.MovementType,
                AttendingPhysician = attendingPhysician,
                RelatedPhysicalMovement = service.GetLastMovementIen() + 1,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now,
                AdmittingProvider = admittingProvider,
                ReferringProvider = referringProvider
            };

            PatientTransfers.Add(patientTransfer);

            return patientTransfer;
        }

        /// <summary>
        /// Adds a discharge record from the caller's movement type and status. It leaves
        /// DischargeCheckOutMovement unchanged, so while that field is null, two calls add two
        /// discharge records.
        /// </summary>
        public virtual PatientTransferEntity DischargePatient(DateTime dischargeDateTime,
                                                              FacilityMovementType movementType,
                                                              DischargeStatus dischargeStatus,
                                                              TransferFacility transferFacility, Person user)
        {
            if (DischargeCheckOutMovement != null)
                return null;

            // Patient comes from the admission itself, and Transaction and MasMovementType are
            // read from movementType, which therefore must be non-null.
            var patientTransfer = new PatientTransferEntity
            {
                Admission = this,
                Patient = Patient,
                DischargeStatus = dischargeStatus,
                TransferDateTime = dischargeDateTime,
                TypeOfMovement = movementType,
                Transaction = movementType.TransactionType,
                MasMovementType = movementType.MovementType,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now,
                TransferFacility = transferFacility
            };

            PatientTransfers.Add(patientTransfer);

            return patientTransfer;
        }

        /// <summary>
        /// Moves the patient to another bed without creating a movement record; returns true on
        /// success, false when discharged or when the bed is occupied.
        /// </summary>
        public virtual bool SwitchBed(IADTService service, RoomBed bed, DateTime datetime, Person user)
        {
            if (DischargeCheckOutMovement != null)
                return false;

            // Passes null as the second argument, whereas WardTransfer passes the patient's Id; an
            // occupied bed raises RoomBedIsOccupied and nothing is changed.
            if (service.IsRoomBedOccupied(bed.ID, null))
            {
                DomainEvents.Raise(new RoomBedIsOccupied());
                return false;
            }

            // Selects existing records whose transaction Id equals the string "2"; matching is by
            // string equality, so the Id must be exactly that text.
            List<PatientTransferEntity> transferEntities = PatientTransfers.Where(x => x.Transaction.Id == "2").ToList();

            // When such records exist, only the last one in list order gets the new bed and the
            // admission's own RoomBed stays as it was; with none, the admission's RoomBed changes
            // instead. Either way the edit stamp goes on the admission, not on a record.
            if (transferEntities.Count > 0)
            {
                transferEntities.Last().RoomBed = bed;

                LastEditedBy = user;
                LastEditedOn = DateTime.Now;

                return true;
            }

            RoomBed = bed;

            LastEditedBy = user;
            LastEditedOn = DateTime.Now;

            return true;
        }

        public virtual PatientTransferEntity WardTransfer(IADTService service,
                                                          DateTime datetime,
                                                          Ward ward,
                                                          RoomBed bed,
                                                          FacilityTreatingSpecialty specialty,
                                                          Person attendingPhysician,
                                                          string comments, Person user)
        {
            if (DischargeCheckOutMovement != null)
                return null;

            // bed must be non-null because its ID is read; the second argument is this admission's
            // Patient Id as text, unlike the null that SwitchBed and the update methods pass.
            if (service.IsRoomBedOccupied(bed.ID, Patient.Id.ToString()))
            {
                DomainEvents.Raise(new RoomBedIsOccupied());

                return null;
            }

            FacilityMovementType movementType = service.GetWardTransferMovementType();

            var patientTransfer = new PatientTransferEntity
            {
                Admission = this,
                TransferDateTime = datetime,
                Patient = Patient,
                RoomBed = bed,
                WardLocation = ward,
                Transaction = movementType.TransactionType,
                TypeOfMovement = movementType,
                MasMovementType = movementType.MovementType,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now
            };

            PatientTransfers.Add(patientTransfer);

            // When a specialty or physician is given, a second provider/specialty record is added
            // with the same datetime; the ward record is still what is returned.
            // DoesRelatedPhysicalMovementMatchWardTransferId relies on that equal timestamp to
            // find the second record and link it to the ward record's Id.
            if (specialty != null || attendingPhysician != null)
                WardTransfersProviderSpecailtyChange(service, datetime, attendingPhysician, specialty, user);

            return patientTransfer;
        }

        /// <summary>
        /// Adds the provider/specialty record that accompanies a ward transfer and does no
        /// discharge check itself; WardTransfer calls it only after its own check has passed. Its
        /// RelatedPhysicalMovement is seeded from GetLastMovementIen() + 1, and UpdateWardTransfer
        /// looks this record up by matching that field to the ward record's Id.
        /// </summary>
        public virtual void WardTransfersProviderSpecailtyChange(IADTService service,
                                                                 DateTime datetime,
                                                                 Person attendingPhysician,
                                                                 FacilityTreatingSpecialty facilityTreatingSpecialty, Person user)
        {
            FacilityMovementType movementType = service.GetProviderSpecialtyChangeMovementType();

            var patientTransfer = new PatientTransferEntity
            {
                Admission = this,
                TransferDateTime = datetime,
                Transaction = movementType.TransactionType,
                Patient = Patient,
                TypeOfMovement = movementType,
                PrimaryPhysician = attendingPhysician,
                FacilityTreatingSpecialty = facilityTreatingSpecialty,
                MasMovementType = movementType.MovementType,
                AttendingPhysician = attendingPhysician,
                RelatedPhysicalMovement = service.GetLastMovementIen() + 1,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now
            };

            PatientTransfers.Add(patientTransfer);
        }

        /// <summary>
        /// Adds a record that changes the attending and primary physician together.
        /// RelatedPhysicalMovement is left null, so UpdateWardTransfer's lookup by that field never
        /// matches this record.
        /// </summary>
        public virtual PatientTransferEntity ProviderChange(IADTService service,
                                                            DateTime transferDateTime,
                                                            Person attendingPhysician,
                                                            string diagnosis,
                                                            Person user)
        {
            if (DischargeCheckOutMovement != null)
                return null;

            FacilityMovementType movementType = service.GetProviderSpecialtyChangeMovementType();

            PatientTransferEntity patientTransfer = new PatientTransferEntity
            {
                TypeOfMovement = movementType,
                Transaction = movementType.TransactionType,
                MasMovementType = movementType.MovementType,
                Admission = this,
                Patient = Patient,
                TransferDateTime = transferDateTime,
                AttendingPhysician = attendingPhysician,
                PrimaryPhysician = attendingPhysician,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now
            };

            PatientTransfers.Add(patientTransfer);

            return patientTransfer;
        }

        /// <summary>
        /// Same as ProviderChange but also records the treating specialty; RelatedPhysicalMovement
        /// is likewise left null.
        /// </summary>
        public virtual PatientTransferEntity SpecialtyChange(IADTService service, DateTime transferDateTime, FacilityTreatingSpecialty treatingSpecialty, Person attendingPhysician, string diagnosis, Person user)
        {
            if (DischargeCheckOutMovement != null)
                return null;

            FacilityMovementType movementType = service.GetProviderSpecialtyChangeMovementType();

            PatientTransferEntity patientTransfer = new PatientTransferEntity
            {
                TypeOfMovement = movementType,
                Transaction = movementType.TransactionType,
                MasMovementType = movementType.MovementType,
                FacilityTreatingSpecialty = treatingSpecialty,
                Admission = this,
                Patient = Patient,
                TransferDateTime = transferDateTime,
                AttendingPhysician = attendingPhysician,
                PrimaryPhysician = attendingPhysician,
                EnteredBy = user,
                EnteredOn = DateTime.Now,
                LastEditedBy = user,
                LastEditedOn = DateTime.Now
            };

            PatientTransfers.Add(patientTransfer);

            return patientTransfer;
        }

        /// <summary>
        /// Rewrites the admission's details and its admission movement record together. That record
        /// is recognised by a TransferDateTime equal to the current AdmissionDateTime; if none
        /// matches, PatientMovementNotFound is raised and nothing changes.
        /// </summary>
        public virtual void UpdatePatientAdmission(DateTime admissionDateTime, FacilityMovementType movementType,
                                                   FacilityTreatingSpecialty treatingSpecialty, Ward ward,
                                                   RoomBed roombed, string shortDiagnosis, bool scheduledAdmission,
                                                   bool excludeFromDirectory, Person user,
                                                   AdmissionTypeUb04 admissionType, AdmissionSource admissionSource,
                                                   string referringProvider, Person admittingProvider,
                                                   Person attendingPhysician, string diagnosis)
        {
            // This lookup must run before AdmissionDateTime is reassigned below. Both dates then
            // get the same new value, so the match still holds on the next call: record and
            // admission both at 08:00, new value 09:30, both become 09:30.
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.TransferDateTime == AdmissionDateTime);

            if (patientTransfer == null)
            {
                DomainEvents.Raise(new PatientMovementNotFound());

                return;
            }

            // The attending physician fills both physician fields; the treating specialty and the
            // admitting and referring providers are stored only on the record, not on the
            // admission.
            patientTransfer.TransferDateTime = admissionDateTime;
            patientTransfer.PrimaryPhysician = attendingPhysician;
            patientTransfer.FacilityTreatingSpecialty = treatingSpecialty;
            patientTransfer.AttendingPhysician = attendingPhysician;
            patientTransfer.LastEditedBy = user;
            patientTransfer.LastEditedOn = DateTime.Now;
            patientTransfer.AdmittingProvider = admittingProvider;
            patientTransfer.ReferringProvider = referringProvider;

            // Transaction and MasMovementType are copied from movementType so they agree with
            // TypeOfMovement; AsihSequence is reset to 0 on every update.
            AdmissionDateTime = admissionDateTime;
            Transaction = movementType.TransactionType;
            TypeOfMovement = movementType;
            WardLocation = ward;
            RoomBed = roombed;
            ShortDiagnosis = shortDiagnosis;
            MasMovementType = movementType.MovementType;
            AsihSequence = 0;
            ScheduledAdmission = scheduledAdmission ? 1 : 0;
            LastEditedBy = user;
            LastEditedOn = DateTime.Now;
            AdmissionTypeUb04 = admissionType;
            AdmissionSourceUb04 = admissionSource;
            Diagnosis = diagnosis;

            // Convert.ToInt32 maps the bool to 1 or 0. If the stored flag already equals that, the
            // method returns here and the directory timestamp and user keep their earlier values;
            // a stored value other than 0 or 1 always counts as a change. E.g. stored 0,
            // excludeFromDirectory true: set to 1 and stamped now with this user.
            if (FacilityDirectoryExclusion == Convert.ToInt32(excludeFromDirectory)) return;

            FacilityDirectoryExclusion = excludeFromDirectory ? 1 : 0;
            FacilityDirectoryTimeStamp = DateTime.Now;
            FacilityDirectoryUser = user;
        }

        /// <summary>
        /// Edits the date and bed of one record found by Id, returning true only if something
        /// changed; a default DateTime or a null bed leaves that field as is.
        /// </summary>
        public virtual bool UpdateSwitchBedTransfer(IADTService service, long transferId, DateTime transferDate, RoomBed bed, Person user)
        {
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.Id == transferId);

            if (patientTransfer == null)
            {
                DomainEvents.Raise(new PatientMovementNotFound());

                return false;
            }

            var anyChanges = false;

            if (transferDate != default(DateTime) && patientTransfer.TransferDateTime != transferDate)
            {
                patientTransfer.TransferDateTime = transferDate;

                anyChanges = true;
            }

            // A non-null bed requires the record to already hold a RoomBed, since its ID is read.
            // An occupied new bed is simply not applied: no RoomBedIsOccupied event is raised, and
            // the result can still be true if only the date changed.
            if (bed != null && patientTransfer.RoomBed.ID != bed.ID && !service.IsRoomBedOccupied(bed.ID, null))
            {
                patientTransfer.RoomBed = bed;

                anyChanges = true;
            }

            if (anyChanges)
            {
                patientTransfer.LastEditedBy = user;
                patientTransfer.LastEditedOn = DateTime.Now;
                return true;
            }

            return false;
        }
        

        /// <summary>
        /// Edits a ward record's date, ward and bed, plus the attending physician and specialty on
        /// its linked provider/specialty record; null or default arguments leave their field as is.
        /// </summary>
        public virtual bool UpdateWardTransfer(IADTService service, long transferId, DateTime transferDate, Ward ward, RoomBed bed, FacilityTreatingSpecialty specialty, Person attendingPhysician, Person user)
        {
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.Id == transferId);

            if (patientTransfer == null)
            {
                DomainEvents.Raise(new PatientMovementNotFound());

                return false;
            }

            var anyChanges = false;


            if (transferDate != default(DateTime) && patientTransfer.TransferDateTime != transferDate)
            {
                patientTransfer.TransferDateTime = transferDate;

                anyChanges = true;
            }

            // Compared by ID, so a non-null ward requires the record to already hold a
            // WardLocation.
            if (ward != null && patientTransfer.WardLocation.ID != ward.ID)
            {
                patientTransfer.WardLocation = ward;

                anyChanges = true;
            }

            if (bed != null && patientTransfer.RoomBed.ID != bed.ID && !service.IsRoomBedOccupied(bed.ID, null))
            {
                patientTransfer.RoomBed = bed;

                anyChanges = true;
            }

            // The linked record is the first whose RelatedPhysicalMovement equals this Id, which
            // holds once DoesRelatedPhysicalMovementMatchWardTransferId has set it; before that it
            // matches only if the seeded value happens to equal this Id.
            var providerSpecialtyChange =
                PatientTransfers.FirstOrDefault(x => x.RelatedPhysicalMovement == transferId);

            // The physician is replaced only when the linked record exists and already has a
            // physician with a different Id; a linked record without a physician stays without
            // one. The specialty below follows the same rule.
            if (attendingPhysician != null && providerSpecialtyChange != null &&
                providerSpecialtyChange.AttendingPhysician != null &&
                providerSpecialtyChange.AttendingPhysician.Id != attendingPhysician.Id)
            {
                providerSpecialtyChange.AttendingPhysician = attendingPhysician;
                providerSpecialtyChange.PrimaryPhysician = attendingPhysician;

                anyChanges = true;
            }

            if (specialty != null && providerSpecialtyChange != null &&
                providerSpecialtyChange.FacilityTreatingSpecialty != null &&
                providerSpecialtyChange.FacilityTreatingSpecialty.ID != specialty.ID)
            {
                providerSpecialtyChange.FacilityTreatingSpecialty = specialty;

                anyChanges = true;
            }

            // Changes on the linked record also set anyChanges, but the edit stamp is written only
            // on the ward record.
            if (anyChanges)
            {
                patientTransfer.LastEditedBy = user;
                patientTransfer.LastEditedOn = DateTime.Now;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Edits date and attending physician of one record found by Id, replacing both physician
        /// fields together. The physician is compared with != rather than by Id as in
        /// UpdateWardTransfer, so the outcome depends on how Person defines that operator.
        /// </summary>
        public virtual bool UpdateProviderChangeTransfer(long transferId, DateTime transferDate, Person attendingPhysician, Person user)
        {
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.Id == transferId);

            if (patientTransfer == null)
            {
                DomainEvents.Raise(new PatientMovementNotFound());

                return false;
            }

            var anyChanges = false;


            if (transferDate != default(DateTime) && patientTransfer.TransferDateTime != transferDate)
            {
                patientTransfer.TransferDateTime = transferDate;

                anyChanges = true;
            }


            if (attendingPhysician != null && patientTransfer.AttendingPhysician != attendingPhysician)
            {
                patientTransfer.AttendingPhysician = attendingPhysician;
                patientTransfer.PrimaryPhysician = attendingPhysician;
                anyChanges = true;
            }


            if (anyChanges)
            {
                patientTransfer.LastEditedBy = user;
                patientTransfer.LastEditedOn = DateTime.Now;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like UpdateProviderChangeTransfer plus the treating specialty, compared by ID; a
        /// non-null treatingSpecialty requires the record to already hold one, since its ID is
        /// read.
        /// </summary>
        public virtual bool UpdateSpecialtyTransfer(long transferId, DateTime transferDate, FacilityTreatingSpecialty treatingSpecialty, Person attendingPhysician, Person user)
        {
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.Id == transferId);

            if (patientTransfer == null)
            {
                DomainEvents.Raise(new PatientMovementNotFound());

                return false;
            }

            var anyChanges = false;


            if (transferDate != default(DateTime) && patientTransfer.TransferDateTime != transferDate)
            {
                patientTransfer.TransferDateTime = transferDate;

                anyChanges = true;
            }

            if (treatingSpecialty != null && patientTransfer.FacilityTreatingSpecialty.ID != treatingSpecialty.ID)
            {
                patientTransfer.FacilityTreatingSpecialty = treatingSpecialty;

                anyChanges = true;
            }

            if (attendingPhysician != null && patientTransfer.AttendingPhysician != attendingPhysician)
            {
                patientTransfer.AttendingPhysician = attendingPhysician;
                patientTransfer.PrimaryPhysician = attendingPhysician;
                anyChanges = true;
            }

            if (anyChanges)
            {
                patientTransfer.LastEditedBy = user;
                patientTransfer.LastEditedOn = DateTime.Now;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Edits date, movement type and transfer facility of a discharge record found by Id and
        /// returns whether any of them changed. movementType must be non-null whenever it differs
        /// from the stored one, because its TransactionType and MovementType are read.
        /// </summary>
        public virtual bool UpdateDischarge(long dischargeId, DateTime dischargeDateTime, FacilityMovementType movementType, Person user, TransferFacility facility)
        {
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.Id == dischargeId);

            if (patientTransfer == null)
            {
                DomainEvents.Raise(new PatientMovementNotFound());

                return false;
            }

            var anyChanges = false;

            if (dischargeDateTime != default(DateTime) && dischargeDateTime != patientTransfer.TransferDateTime)
            {
                patientTransfer.TransferDateTime = dischargeDateTime;

                anyChanges = true;
            }

            // Both checks compare references, and they carry no null guard. A null facility
            // therefore overwrites the stored value instead of being ignored. The transaction and
            // MAS movement type follow the movement type, as they do when the discharge is made.
            if (patientTransfer.TypeOfMovement != movementType)
            {
                patientTransfer.TypeOfMovement = movementType;
                patientTransfer.Transaction = movementType.TransactionType;
                patientTransfer.MasMovementType = movementType.MovementType;

                anyChanges = true;
            }

            if (patientTransfer.TransferFacility != facility)
            {
                patientTransfer.TransferFacility = facility;

                anyChanges = true;
            }

            if (anyChanges)
            {
                patientTransfer.LastEditedBy = user;
                patientTransfer.LastEditedOn = DateTime.Now;
            }

            return anyChanges;
        }

        /// <summary>
        /// Copies the admission's Id into AdmissionCheckInMovement when they differ and returns
        /// false to report the correction, true when they already match. E.g. Id 57 and field 0:
        /// field becomes 57, result false; a second call returns true.
        /// </summary>
        public virtual bool DoesAdmissionCheckInMovementMatchAdmissionId()
        {
            if (AdmissionCheckInMovement != Id)
            {
                AdmissionCheckInMovement = Id;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The first record other than wardTransferId whose TransferDateTime exactly equals
        /// wardtransferDateTime gets RelatedPhysicalMovement set to wardTransferId. Returns true
        /// when no such record exists or it was already linked, false when it was just changed;
        /// with several records at that exact time only the first in list order is touched.
        /// </summary>
        public virtual bool DoesRelatedPhysicalMovementMatchWardTransferId(long wardTransferId, DateTime wardtransferDateTime)
        {
            var patientTransfer = PatientTransfers.FirstOrDefault(x => x.Id != wardTransferId && x.TransferDateTime == wardtransferDateTime);

            if (patientTransfer == null)
                return true;

            if (wardTransferId != patientTransfer.RelatedPhysicalMovement)
            {
                patientTransfer.RelatedPhysicalMovement = wardTransferId;
                return false;
            }

            return true;
        }
    }
}
