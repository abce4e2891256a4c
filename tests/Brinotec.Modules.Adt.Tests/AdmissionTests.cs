/*
 * Drives the ADT module end to end through the AdtTest base. Each test builds wards and patients,
 * sends admission, transfer, edit and discharge messages, then reads the results back through GET
 * routes and the host client's push log. SendOk returns the ID a message created and is used
 * wherever success is expected. Send returns the whole response, so a refusal can be checked by
 * its ResponseCode. Dashboard checks pick one specialty row out of a day's results, and every test
 * takes its day from UniqueDay.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Shared.Signals;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>Admitting a patient, editing the admission, and the rules that refuse an admission.</summary>
    public class AdmissionTests : AdtTest
    {
        /// <summary>
        /// Admits to bed 0 of a new ward at 09:00, then checks every read the admission feeds: the
        /// current admission, the banner, the stay list, the bed and ward lookups, the free beds
        /// and the day's dashboard row.
        /// </summary>
        [Fact]
        public void AdmitPatient_shows_in_current_admission_movements_room_beds_and_dashboard()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            // Admit returns the new admission's ID as a string. The ward's Id is also a string
            // while its Beds are long IDs, which is why the reads below cast them differently.
            var admission = Admit( patient, ward, 0, day.AddHours( 9 ) );

            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( ward.Id, (string) current["CurrentWardLocation"]["ID"] );
            Assert.Equal( ward.Beds[0], (long) current["CurrentRoomBed"]["ID"] );
            Assert.Equal( Provider, (string) current["CurrentAttendingPhysician"]["Id"] );
            Assert.Equal( Specialty, (string) current["CurrentFacilityTreatingSpecialty"]["ID"] );
            Assert.Equal( "FEVER OF UNKNOWN ORIGIN", (string) current["Diagnosis"] );
            Assert.Equal( day.AddHours( 9 ), (DateTime) current["AdmissionDateTime"] );
            // The banner links the patient to the open stay; later tests read it to see whether a
            // discharge or a cancel closed or reopened the stay.
            Assert.Equal( admission, (string) Get( "PatientBanner/" + patient )["CurrentAdmissionId"] );

            var stay = Get( "InpatientAdmissions/" + patient ).Single();
            Assert.Equal( admission, (string) stay["ID"] );
            // A null discharge movement marks the stay as still open.
            Assert.Null( (long?) stay["DischargeCheckOutMovement"] );
            Assert.Equal( admission, (string) Get( "RoomBedAdmissions/" + ward.Beds[0] ).Single()["ID"] );
            Assert.Equal( admission, (string) Get( "WardAdmissions/" + ward.Id ).Single()["ID"] );
            // Only bed 1 is left because bed 0 now holds the admission; Assert.Equal compares the
            // two sequences element by element.
            Assert.Equal( new[] { ward.Beds[1] }, Get( "AvailableBeds/" + ward.Id ).Select( x => (long) x["ID"] ) );

            // Single throws if the day has no row for the test's specialty, so the admission alone
            // must make that row appear.
            var dashboard = Get( "AdmissionDischargeDashboard/" + day.ToString( "yyyy-MM-dd" ) ).Single( x => (string) x["Service"]["ID"] == Specialty );
            Assert.Equal( 1, (int) dashboard["AdmittedCount"] );

            // The push for a plain admission carries a null ward ID, unlike the ward-tagged pushes
            // that cancelling a discharge or an admission logs.
            Assert.Contains( "Push InpatientAdmissionsHub.All.say({\"WardLocationId\":null,\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.Admit, HostClient.ReadLog() );
        }

        /// <summary>
        /// Sends three movements on one day: an obstetrics admission on a ward of the institution,
        /// a provider change on it that keeps specialty 2, and a second obstetrics admission on a
        /// ward whose DivisionId is set to 110.
        /// </summary>
        [Fact]
        public void The_dashboard_carries_the_day_before_over_and_counts_the_specialty_changes_on_wards_of_the_institution()
        {
            // Obstetrics (2) is the specialty of no other test's stay, so its row counts this test's patients alone.
            Func<DateTime, Newtonsoft.Json.Linq.JToken> obstetrics = x => Get( "AdmissionDischargeDashboard/" + x.ToString( "yyyy-MM-dd" ) ).Single( y => (string) y["Service"]["ID"] == "2" );
            var day = UniqueDay();
            var patient = NewPatient();
            var message = AdmitMessage( patient, NewWard( 1 ), 0, day.AddHours( 9 ) );
            message.FacilityTreatingSpecialtyId = "2";
            var admission = SendOk( message );
            // The provider transfer keeps specialty 2, and the asserts below expect it not to
            // count as a transfer in.
            SendOk( new TransferProvider { MessageId = "provider", PatientId = patient, AdmissionId = admission, TransferDateTime = day.AddHours( 12 ), AttendingPhysicianId = OtherProvider, TreatingSpecialtyId = "2" } );
            var otherInstitution = NewWardMessage();
            otherInstitution.DivisionId = "110";
            // The ward built by hand gets a single bed so that AdmitMessage can place the second
            // patient at index 0.
            var ward = new Ward { Id = SendOk( otherInstitution ) };
            ward.Beds.Add( long.Parse( SendOk( NewBedMessage( ward.Id ) ) ) );
            message = AdmitMessage( NewPatient(), ward, 0, day.AddHours( 10 ) );
            message.FacilityTreatingSpecialtyId = "2";
            SendOk( message );

            var counts = obstetrics( day );
            // Only the admission on the institution's ward is counted; the one on the division 110
            // ward is left out.
            Assert.Equal( 1, (int) counts["AdmittedCount"] );
            Assert.Equal( 0, (int) counts["TransferInCount"] );
            // Remaining is the previous day's carry-over plus the day's net change, which here is
            // the one admission; for example, a carry-over of 4 must give 5.
            Assert.Equal( (int) counts["PreviousDayCount"] + 1, (int) counts["RemainingCount"] );
            // The next day starts from this day's remaining count, whatever other stays already
            // fill the row.
            Assert.Equal( (int) counts["RemainingCount"], (int) obstetrics( day.AddDays( 1 ) )["PreviousDayCount"] );
        }

        [Fact]
        public void The_dashboard_carries_a_stay_over_by_the_ward_it_lies_on_at_the_end_of_the_day()
        {
            // An obstetrics stay admitted on a ward of another institution, moved (ward only) to a ward of the
            // institution the same day and discharged from it two days later; a day without an obstetrics row counts 0.
            var otherInstitution = NewWardMessage();
            otherInstitution.DivisionId = "110";
            var other = new Ward { Id = SendOk( otherInstitution ) };
            other.Beds.Add( long.Parse( SendOk( NewBedMessage( other.Id ) ) ) );
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var message = AdmitMessage( patient, other, 0, day.AddHours( 9 ) );
            message.FacilityTreatingSpecialtyId = "2";
            var admission = SendOk( message );
            // The ward transfer, two hours after the admission, passes the ward ID as a long and
            // places the patient in bed 0 of the institution's ward.
            SendOk( new TransferWard { MessageId = "transfer", PatientId = patient, AdmissionId = admission, TransferDateTime = day.AddHours( 11 ), WardLocationId = long.Parse( ward.Id ), RoomBedId = ward.Beds[0] } );
            SendOk( new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( admission ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = day.AddDays( 2 ).AddHours( 10 ), FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 } );

            // Reads day 0 through day 3. A day with no obstetrics row is replaced by a row of
            // zeros so the carry-over chain can still be compared.
            var counts = Enumerable.Range( 0, 4 ).Select( x => Get( "AdmissionDischargeDashboard/" + day.AddDays( x ).ToString( "yyyy-MM-dd" ) ).SingleOrDefault( y => (string) y["Service"]["ID"] == "2" )
                                                              ?? Newtonsoft.Json.Linq.JObject.Parse( "{PreviousDayCount:0,RemainingCount:0}" ) ).ToArray();
            // Index 2 is day.AddDays(2), the day of the discharge.
            Assert.Equal( 1, (int) counts[2]["DischargeCount"] );
            // Each day's remaining count must reappear as the next day's previous count across the
            // admission, the move and the discharge, and no count may drop below zero.
            for ( var x = 0; x < 3; x++ )
            {
                Assert.Equal( (int) counts[x]["RemainingCount"], (int) counts[x + 1]["PreviousDayCount"] );
                Assert.True( (int) counts[x]["RemainingCount"] >= 0 );
            }
        }

        /// <summary>
        /// Looks up the movement type whose MAS type is TransferIn and the one active facility that
        /// a COUNTY search finds, then admits the patient with both.
        /// </summary>
        [Fact]
        public void A_transfer_in_admission_takes_the_transfer_facility_by_the_name_the_admit_screen_sends()
        {
            // The admit screen shows its transfer facility box for the admission type of MAS movement type TransferIn and
            // sends the picked facility's name (AdtModule.Lambdas MapAdmitTransferFacilityName); no GET reads it back.
            var transferIn = Get( "FacilityMovementType/1" ).Single( x => (long) x["MovementType"]["ID"] == MasMovementType.TransferIn );
            // Single requires that exactly one active facility match the search.
            var facility = Get( "TransferFacility/Search/COUNTY?$filter=InactivationDate eq null&$top=10" ).Single();
            var patient = NewPatient();
            var message = AdmitMessage( patient, NewWard( 1 ), 0, UniqueDay() );
            message.FacilityMovementTypeId = (long) transferIn["ID"];
            message.TransferFacilityId = (string) facility["Name"];

            var admission = SendOk( message );

            // The movement type name on the stay is the only thing this test reads back to see the
            // transfer-in admission took effect.
            Assert.Equal( "TRANSFER IN", (string) Get( "InpatientAdmission/" + admission )["TypeOfMovement"]["Name"] );
        }

        /// <summary>
        /// Edits the admission in one message: an earlier time, bed 1, a new diagnosis, a new
        /// movement type, a new UB-04 type and source, and OtherProvider in both provider fields.
        /// </summary>
        [Fact]
        public void ChangePatientAdmission_edits_the_admission_movement()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day.AddHours( 9 ) );

            SendOk( new ChangePatientAdmission
            {
                MessageId = "edit", AdmissionId = long.Parse( admission ), PatientId = patient, AdmissionDateTime = day.AddHours( 7 ), TransactionType = "1",
                FacilityMovementTypeId = 2, FacilityTreatingSpecialtyId = Specialty, WardLocationId = long.Parse( ward.Id ), RoomBedId = ward.Beds[1],
                ShortDiagnosis = "COUGH", Diagnosis = "PERSISTENT COUGH", AdmissionTypeUb04Id = "3", AdmissionSourceUb04Id = "1",
                AttendingPhysicianId = OtherProvider, AdmittingProviderId = OtherProvider
            } );

            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( day.AddHours( 7 ), (DateTime) current["AdmissionDateTime"] );
            Assert.Equal( ward.Beds[1], (long) current["CurrentRoomBed"]["ID"] );
            Assert.Equal( "PERSISTENT COUGH", (string) current["Diagnosis"] );
            // These two asserts fix the names that the edit's movement type ID and UB-04 type ID
            // resolve to.
            Assert.Equal( "TRANSFER IN", (string) current["TypeOfMovement"]["Name"] );
            Assert.Equal( "ELECTIVE", (string) current["AdmissionType"]["Name"] );
            Assert.Equal( OtherProvider, (string) current["AdmittingProviderOnAdmission"]["Id"] );
            Assert.Equal( OtherProvider, (string) current["CurrentAttendingPhysician"]["Id"] );
            // The bed lookup shows the stay on bed 1 after the edit.
            Assert.Equal( admission, (string) Get( "RoomBedAdmissions/" + ward.Beds[1] ).Single()["ID"] );
            // The edit is pushed as a Move action for the admission.
            Assert.Contains( "\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.Move, HostClient.ReadLog() );
        }

        /// <summary>
        /// Leaves AttendingPhysicianId, AdmittingProviderId and FacilityTreatingSpecialtyId unset,
        /// so the asserts show that the edit keeps the admission's own values.
        /// </summary>
        [Fact]
        public void ChangePatientAdmission_with_no_provider_or_specialty_chosen_keeps_those_of_the_admission()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day.AddHours( 9 ) );

            SendOk( new ChangePatientAdmission
            {
                MessageId = "edit", AdmissionId = long.Parse( admission ), PatientId = patient, AdmissionDateTime = day.AddHours( 9 ), TransactionType = "1",
                FacilityMovementTypeId = DirectAdmission, WardLocationId = long.Parse( ward.Id ), RoomBedId = ward.Beds[0], ShortDiagnosis = "FEVER", Diagnosis = "FEVER RESOLVED",
                AdmissionTypeUb04Id = "1", AdmissionSourceUb04Id = "7"
            } );

            var current = Get( "CurrentInpatientAdmission/" + admission );
            Assert.Equal( "FEVER RESOLVED", (string) current["Diagnosis"] );
            Assert.Equal( Provider, (string) current["AdmittingProviderOnAdmission"]["Id"] );
            Assert.Equal( Provider, (string) current["CurrentAttendingPhysician"]["Id"] );
            Assert.Equal( Specialty, (string) current["CurrentFacilityTreatingSpecialty"]["ID"] );
        }

        /// <summary>
        /// Sends a new bed and an admission into a bed that is already taken, both in one batch.
        /// </summary>
        [Fact]
        public void An_occupied_bed_refuses_the_admission_and_rolls_the_batch_back()
        {
            var ward = NewWard();
            // The first patient takes bed 0, so the second admission into index 0 has to be
            // refused.
            Admit( NewPatient(), ward, 0, UniqueDay() );
            var patient = NewPatient();

            var bed = NewBedMessage( ward.Id );

            // The bed message goes first in the batch, so if it is gone afterwards, the error
            // undid work that had already succeeded.
            var response = Send( bed, AdmitMessage( patient, ward, 0, UniqueDay() ) );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "Room-bed is occupied.", response.ResponseCode );
            // The new bed is absent from the search, which shows it was rolled back along with the
            // refused admission.
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );
            Assert.Null( (string) Get( "PatientBanner/" + patient )["CurrentAdmissionId"] );
            Assert.Empty( Get( "InpatientAdmissions/" + patient ) );
        }

        /// <summary>
        /// Checks three refusals in turn for one patient, on a three-bed ward plus a second ward
        /// that supplies a foreign bed.
        /// </summary>
        [Fact]
        public void The_admission_rules_refuse_a_second_stay_a_bed_of_another_ward_and_a_time_before_the_last_discharge()
        {
            var ward = NewWard( 3 );
            var other = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );

            // While the first stay is open, a second admission is refused even into the free bed
            // 1.
            Assert.Equal( "Patient is currently admitted.", Send( AdmitMessage( patient, ward, 1, day.AddDays( 1 ) ) ).ResponseCode );

            SendOk( new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( admission ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = day.AddDays( 3 ), FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 } );
            // The discharge is at day+3, so an admission at day+2 falls before it and is refused.
            Assert.Equal( "The admission date/time is before the previous discharge.", Send( AdmitMessage( patient, ward, 1, day.AddDays( 2 ) ) ).ResponseCode );

            // Day+4 passes the time check, so only the bed taken from the other ward can cause
            // this refusal.
            var misplaced = AdmitMessage( patient, ward, 1, day.AddDays( 4 ) );
            misplaced.RoomBedId = other.Beds[0];
            Assert.Equal( "Room-bed is not assigned to this ward.", Send( misplaced ).ResponseCode );
            // None of the refused admissions left a stay behind.
            Assert.Single( Get( "InpatientAdmissions/" + patient ) );
        }
    }
}
