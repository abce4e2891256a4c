/*
 * Checks the ADT transfer messages end to end. Each test builds its own wards, beds, patient and
 * admission on a day of its own, sends transfer or update messages through the batch helpers of
 * AdtTest, and then reads the stay back through the host's GET endpoints. Ward transfers, bed
 * switches and provider or specialty changes are told apart by the facility movement type of the
 * stay's movements, which Movements filters on. The refusal tests send a bed creation in the same
 * batch as the failing transfer and then check that the bed is absent, which shows the whole batch
 * was rolled back.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Signals;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>Transfers of an admitted patient (ward, bed, provider, specialty), their edits and the rules that refuse them.</summary>
    public class TransferTests : AdtTest
    {
        private static TransferWard TransferMessage( string patient, string admission, Ward ward, int bed, DateTime when )
        {
            // Only the ward and bed are set; the caller adds a treating specialty and attending if
            // it needs them. The bed is picked by its index in the ward's Beds list, so the ward
            // must have been created with more beds than that index.
            return new TransferWard { MessageId = "transfer", PatientId = patient, AdmissionId = admission, TransferDateTime = when, WardLocationId = long.Parse( ward.Id ), RoomBedId = ward.Beds[bed] };
        }

        /// <summary>The stay's movements of a facility movement type (4 ward transfer, 20 provider/specialty change).</summary>
        private JToken[] Movements( string admission, long type )
        {
            // Get has already resolved the $ref entries, so every movement is a full object; the
            // cast to long? makes a movement whose type has no ID fail the comparison instead of
            // throwing.
            return Get( "InpatientAdmission/" + admission )["InpatientMovements"].Where( x => (long?) x["TypeOfMovement"]["ID"] == type ).ToArray();
        }

        [Fact]
        public void TransferWard_moves_the_patient_to_another_ward_bed_specialty_and_attending()
        {
            var ward = NewWard();
            var other = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );

            var transfer = TransferMessage( patient, admission, other, 1, day.AddHours( 5 ) );
            // Specialty "1" is expected back below under the name GENERAL MEDICINE.
            transfer.SpecialtyId = "1";
            transfer.AttendingPhysicianId = OtherProvider;
            SendOk( transfer );

            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( other.Id, (string) current["CurrentWardLocation"]["ID"] );
            Assert.Equal( other.Beds[1], (long) current["CurrentRoomBed"]["ID"] );
            Assert.Equal( OtherProvider, (string) current["CurrentAttendingPhysician"]["Id"] );
            Assert.Equal( "GENERAL MEDICINE", (string) current["CurrentFacilityTreatingSpecialty"]["Name"] );
            // Single(): the transfer adds exactly one interward transfer movement, which carries
            // the transfer's time and bed.
            var moved = Movements( admission, InterwardTransfer ).Single();
            Assert.Equal( day.AddHours( 5 ), (DateTime) moved["Datetime"] );
            Assert.Equal( other.Beds[1], (long) moved["RoomBed"] );
            Assert.Equal( admission, (string) Get( "WardAdmissions/" + other.Id ).Single()["ID"] );
            // The admission has left the first ward entirely, and both of that ward's beds are
            // free again; the free beds are sorted before they are compared with ward.Beds.
            Assert.Empty( Get( "WardAdmissions/" + ward.Id ) );
            Assert.Equal( ward.Beds, Get( "AvailableBeds/" + ward.Id ).Select( x => (long) x["ID"] ).OrderBy( x => x ) );
            // The host logs an admission signal; the test looks for its JSON fragment, with the
            // property name spelled as the log writes it and the action given as the enum's
            // number.
            Assert.Contains( "\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.Transfer, HostClient.ReadLog() );
        }

        [Fact]
        public void TransferBed_switches_the_patient_to_another_bed_of_the_ward()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );

            // A bed switch stays within the ward: the admission moves from bed 0 to bed 1, two
            // hours after admission.
            SendOk( new TransferBed { MessageId = "bed", AdmissionId = admission, RoomBedId = ward.Beds[1].ToString(), TransferDateTime = day.AddHours( 2 ) } );

            Assert.Equal( ward.Beds[1], (long) Get( "CurrentInpatientAdmission/" + admission )["CurrentRoomBed"]["ID"] );
            Assert.Equal( admission, (string) Get( "RoomBedAdmissions/" + ward.Beds[1] ).Single()["ID"] );
            // Bed 0 is freed and bed 1 is taken, so bed 0 is the only bed listed as available.
            Assert.Equal( new[] { ward.Beds[0] }, Get( "AvailableBeds/" + ward.Id ).Select( x => (long) x["ID"] ) );
            Assert.Contains( "\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.BedType, HostClient.ReadLog() );
        }

        [Fact]
        public void TransferProvider_and_TransferSpecialty_change_the_attending_and_the_treating_specialty()
        {
            // One bed is enough because neither change moves the patient.
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );

            SendOk( new TransferProvider { MessageId = "provider", PatientId = patient, AdmissionId = admission, TransferDateTime = day.AddHours( 1 ), AttendingPhysicianId = OtherProvider, TreatingSpecialtyId = Specialty, Diagnosis = "RULE OUT SEPSIS" } );
            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( OtherProvider, (string) current["CurrentAttendingPhysician"]["Id"] );
            Assert.Equal( Specialty, (string) current["CurrentFacilityTreatingSpecialty"]["ID"] );

            SendOk( new TransferSpecialty { MessageId = "specialty", PatientId = patient, AdmissionId = admission, TransferDateTime = day.AddHours( 2 ), FacilityTreatingSpecialtyId = "1", AttendingPhysicianId = Provider, Diagnosis = "SEPSIS" } );
            current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( Provider, (string) current["CurrentAttendingPhysician"]["Id"] );
            Assert.Equal( "1", (string) current["CurrentFacilityTreatingSpecialty"]["ID"] );
            // The type 20 movements, newest first, are the specialty change, the provider change
            // and one with no diagnosis from the admission itself, so the admission records a
            // provider/specialty movement of its own.
            Assert.Equal( new[] { "SEPSIS", "RULE OUT SEPSIS", null }, Movements( admission, 20 ).OrderByDescending( x => (DateTime) x["Datetime"] ).Select( x => (string) x["Diagnosis"] ) );
        }

        [Fact]
        public void Update_transfers_edit_the_ward_transfer_and_its_provider_specialty_movement()
        {
            // Three beds: the admission takes bed 0, the transfer bed 1, and the edits move it to
            // bed 2 and then back to bed 1.
            var ward = NewWard( 3 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = long.Parse( Admit( patient, ward, 0, day ) );
            var transfer = TransferMessage( patient, admission.ToString(), ward, 1, day.AddHours( 5 ) );
            transfer.SpecialtyId = Specialty;
            transfer.AttendingPhysicianId = Provider;
            SendOk( transfer );
            var transferId = (long) Movements( admission.ToString(), InterwardTransfer ).Single()["ID"];
            // Because the transfer set a specialty and attending, it also added a
            // provider/specialty movement at the same time; that companion is told apart from the
            // admission's own type 20 movement by its time.
            var companion = (long) Movements( admission.ToString(), 20 ).Single( x => (DateTime) x["Datetime"] == day.AddHours( 5 ) )["ID"];

            SendOk( new UpdateWardTransfer { MessageId = "ward", AdmissionId = admission, TransferId = transferId, TransferDateTime = day.AddHours( 6 ), WardId = long.Parse( ward.Id ), RoomBedId = ward.Beds[2], FacilityTreatingSpecialtyId = "1", AttendingPhysicianId = OtherProvider } );
            var moved = Movements( admission.ToString(), InterwardTransfer ).Single();
            Assert.Equal( day.AddHours( 6 ), (DateTime) moved["Datetime"] );
            Assert.Equal( ward.Beds[2], (long) moved["RoomBed"] );
            Assert.Equal( ward.Beds[2], (long) Get( "CurrentInpatientAdmission/" + admission )["CurrentRoomBed"]["ID"] );
            // Editing the ward transfer also updates its companion: the new attending appears
            // there under PrimaryPhysician.
            Assert.Equal( OtherProvider, (string) Movements( admission.ToString(), 20 ).Single( x => (long) x["ID"] == companion )["PrimaryPhysician"]["Id"] );

            SendOk( new UpdateSwitchBedTransfer { MessageId = "bed", AdmissionId = admission, TransferId = transferId, TransferDateTime = day.AddHours( 7 ), RoomBedId = ward.Beds[1] } );
            // The switch-bed edit uses the ward transfer's id and the provider edit uses the
            // companion's. Each moves its own movement's time and changes only its own fields, so
            // specialty "1" from the ward edit stays.
            SendOk( new UpdateProviderTransfer { MessageId = "provider", AdmissionId = admission, TransferId = companion, TransferDateTime = day.AddHours( 8 ), AttendingPhysicianId = Provider } );
            moved = Movements( admission.ToString(), InterwardTransfer ).Single();
            Assert.Equal( day.AddHours( 7 ), (DateTime) moved["Datetime"] );
            Assert.Equal( ward.Beds[1], (long) moved["RoomBed"] );
            var change = Movements( admission.ToString(), 20 ).Single( x => (long) x["ID"] == companion );
            Assert.Equal( day.AddHours( 8 ), (DateTime) change["Datetime"] );
            Assert.Equal( Provider, (string) change["AttendingPhysician"]["Id"] );
            Assert.Equal( "1", (string) change["FacilityTreatingSpecialty"]["ID"] );

            // The specialty edit on the companion, now the latest movement at nine hours, sets the
            // admission's current specialty and attending.
            SendOk( new UpdateSpecialtyTransfer { MessageId = "specialty", AdmissionId = admission, TransferId = companion, TransferDateTime = day.AddHours( 9 ), FacilityTreatingSpecialtyId = Specialty, AttendingPhysicianId = OtherProvider } );
            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( Specialty, (string) current["CurrentFacilityTreatingSpecialty"]["ID"] );
            Assert.Equal( OtherProvider, (string) current["CurrentAttendingPhysician"]["Id"] );
        }

        [Fact]
        public void Edits_of_a_stay_with_several_transfers_reach_its_latest_transfer_and_only_that_transfer_s_own_change()
        {
            var ward = NewWard( 4 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( TransferMessage( patient, admission, ward, 1, day.AddHours( 5 ) ) );
            // The transfers are entered out of time order, five hours first and then three hours,
            // so the latest by time is the first one entered.
            SendOk( TransferMessage( patient, admission, ward, 2, day.AddHours( 3 ) ) );

            // The bed switch goes onto the latest transfer by time, the one the inpatient view shows, whatever the order
            // the transfers were entered in.
            var switched = SendOk( new TransferBed { MessageId = "bed", AdmissionId = admission, RoomBedId = ward.Beds[3].ToString(), TransferDateTime = day.AddHours( 6 ) } );
            var latest = Movements( admission, InterwardTransfer ).Single( x => (DateTime) x["Datetime"] == day.AddHours( 5 ) );
            // SendOk returns the last response's entity id, here the id of the transfer the switch
            // was applied to.
            Assert.Equal( (string) latest["ID"], switched );
            Assert.Equal( ward.Beds[3], (long) latest["RoomBed"] );
            Assert.Equal( ward.Beds[3], (long) Get( "CurrentInpatientAdmission/" + admission )["CurrentRoomBed"]["ID"] );

            // A later specialty change of its own is no companion of the transfer, so editing the transfer leaves it be.
            SendOk( new TransferSpecialty { MessageId = "specialty", PatientId = patient, AdmissionId = admission, TransferDateTime = day.AddHours( 7 ), FacilityTreatingSpecialtyId = "1", AttendingPhysicianId = OtherProvider } );
            // This edit names the latest transfer but carries no time or bed; the checks expect
            // the values of the seven-hour specialty change, not those of this edit.
            SendOk( new UpdateWardTransfer { MessageId = "ward", AdmissionId = long.Parse( admission ), TransferId = (long) latest["ID"], WardId = long.Parse( ward.Id ), FacilityTreatingSpecialtyId = Specialty, AttendingPhysicianId = Provider } );
            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( "1", (string) current["CurrentFacilityTreatingSpecialty"]["ID"] );
            Assert.Equal( OtherProvider, (string) current["CurrentAttendingPhysician"]["Id"] );
        }

        [Fact]
        public void An_occupied_bed_refuses_a_ward_transfer_or_bed_switch_and_rolls_the_batch_back()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            // A second patient takes bed 1, the bed the transfers below ask for.
            Admit( NewPatient(), ward, 1, day );
            var bed = NewBedMessage( ward.Id );

            // The new bed goes first in the same batch; Send returns the last response, which is
            // the transfer's refusal.
            var response = Send( bed, TransferMessage( patient, admission, ward, 1, day.AddHours( 1 ) ) );
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "Room-bed is occupied.", response.ResponseCode );
            // The bed search finds nothing, so the bed created earlier in the batch was rolled
            // back with the refused transfer, and no transfer movement was left.
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );
            Assert.Empty( Movements( admission, InterwardTransfer ) );

            response = Send( bed, new TransferBed { MessageId = "bed", AdmissionId = admission, RoomBedId = ward.Beds[1].ToString(), TransferDateTime = day.AddHours( 1 ) } );
            // The bed switch is refused with a code key instead of the ward transfer's sentence,
            // and it rolls the batch back too; the patient stays in bed 0.
            Assert.Equal( "RoomBedIsOccupied", response.ResponseCode );
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );
            Assert.Equal( ward.Beds[0], (long) Get( "CurrentInpatientAdmission/" + admission )["CurrentRoomBed"]["ID"] );
        }

        [Fact]
        public void A_transfer_needs_an_open_stay_and_a_time_after_the_admission()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );

            // A transfer one hour before the admission is refused because of its time.
            Assert.Equal( "The transfer date/time is before the admission.", Send( TransferMessage( patient, admission, ward, 1, day.AddHours( -1 ) ) ).ResponseCode );
            SendOk( new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( admission ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = day.AddDays( 1 ), FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 } );
            // After the discharge the stay is no longer open, and the refusal names the admission
            // id; neither refused transfer left a movement.
            Assert.Equal( "No open admission " + admission + " for this patient.", Send( TransferMessage( patient, admission, ward, 1, day.AddDays( 2 ) ) ).ResponseCode );
            Assert.Empty( Movements( admission, InterwardTransfer ) );
        }
    }
}
