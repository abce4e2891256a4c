/*
 * Admits a patient through the AdtTest base, then discharges, edits, cancels or re-discharges the
 * stay. Each test checks the reads that follow: the stay, the banner, the free beds, the
 * dashboard, the hospitalization and incomplete chart records, and the host push log. The private
 * Discharge and Cancel builders fill the fields every test repeats, so each test varies only the
 * patient, admission, ward, time and, for Cancel, which movement to undo. Refusals go through Send
 * so the ContainsErrors response and its code can be read. The batch tests send a new bed first to
 * show that the error rolled the bed back too.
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
    /// <summary>Discharging a patient, editing the discharge, cancelling a discharge or an admission, and their rules.</summary>
    public class DischargeTests : AdtTest
    {
        /// <summary>
        /// Discharges at 10:00 two days after a 09:00 admission and checks every read the discharge
        /// touches.
        /// </summary>
        [Fact]
        public void DischargePatient_closes_the_stay_frees_the_bed_and_counts_on_the_dashboard()
        {
            var ward = NewWard();
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day.AddHours( 9 ) );

            SendOk( Discharge( patient, admission, ward, day.AddDays( 2 ).AddHours( 10 ) ) );

            var stay = Get( "InpatientAdmission/" + admission );
            Assert.Equal( day.AddDays( 2 ).AddHours( 10 ), (DateTime) stay["DischargeDateTime"] );
            // From 09:00 on day 0 to 10:00 on day 2 is 49 hours, which is reported as a two-day
            // stay.
            Assert.Equal( 2, (int) stay["LengthOfStay"] );
            // The ward at discharge is reported by the ward's name, read here from WardBeds.
            Assert.Equal( (string) Get( "WardBeds/" + ward.Id )["Name"], (string) stay["WardAtDischarge"] );
            Assert.Null( (string) Get( "PatientBanner/" + patient )["CurrentAdmissionId"] );
            // With the stay closed, every bed on the ward is free again; the response is sorted so
            // it lines up with ward.Beds.
            Assert.Equal( ward.Beds, Get( "AvailableBeds/" + ward.Id ).Select( x => (long) x["ID"] ).OrderBy( x => x ) );
            Assert.Equal( 1, (int) Get( "AdmissionDischargeDashboard/" + day.AddDays( 2 ).ToString( "yyyy-MM-dd" ) ).Single( x => (string) x["Service"]["ID"] == Specialty )["DischargeCount"] );
            // The hospitalization keeps only the date of the discharge, while the incomplete chart
            // keeps the full time.
            Assert.Equal( day.AddDays( 2 ), (DateTime) Get( "PatientHospitalizations/" + patient ).Single()["DateOfDischarge"] );
            Assert.Equal( day.AddDays( 2 ).AddHours( 10 ), (DateTime) Get( "PatientIncompleteCharts/" + patient ).Single()["DischargeDate"] );
            Assert.Contains( "\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.Discharge, HostClient.ReadLog() );
        }

        [Fact]
        public void A_transfer_out_discharge_sent_by_its_code_records_the_transfer_facility()
        {
            // The discharge popup lists the discharge types that have a GARRALIN CODE, shows its transfer facility box for MAS
            // movement type TransferOut and sends the type's code with the facility's ID (AdtModule.Lambdas MapDischargeMovementTypeCode).
            var transferOut = Get( "FacilityMovementType/3?$filter=GarralinCode ne null" ).Single( x => (long) x["MovementType"]["ID"] == MasMovementType.TransferOut );
            var facility = Get( "TransferFacility/Search/COUNTY?$filter=InactivationDate eq null&$top=10" ).Single();
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            var message = Discharge( patient, admission, ward, day.AddDays( 1 ) );
            // This message takes the movement type as a code string and the facility as a numeric
            // ID, whereas the admit message takes the facility's name.
            message.FacilityMovementTypeId = (string) transferOut["GarralinCode"];
            message.TransferFacilityId = (long) facility["ID"];

            SendOk( message );

            var stay = Get( "InpatientAdmission/" + admission );
            Assert.Equal( "TRANSFER OUT", (string) stay["DischargeType"] );
            Assert.Equal( (string) facility["Name"], (string) stay["TransferFacility"] );
            // The hospitalization records the facility by its ID, compared here as a string.
            Assert.Equal( (string) facility["ID"], (string) Get( "PatientHospitalizations/" + patient ).Single()["TransferredTo"]["ID"] );
        }

        /// <summary>
        /// Discharges on day 1, then moves the discharge to day 3 with a new type and facility.
        /// </summary>
        [Fact]
        public void ChangeDischargeMovement_changes_the_time_type_and_transfer_facility_of_the_discharge()
        {
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( Discharge( patient, admission, ward, day.AddDays( 1 ) ) );
            // The discharge movement's ID is read from the stay because ChangeDischargeMovement
            // names the movement as well as the admission.
            var discharge = (long) Get( "InpatientAdmission/" + admission )["DischargeCheckOutMovement"];

            SendOk( new ChangeDischargeMovement { MessageId = "edit", AdmissionId = long.Parse( admission ), DischargeId = discharge, DischargeDateTime = day.AddDays( 3 ), FacilityMovementTypeId = 18, TransferFacilityId = 101 } );

            var stay = Get( "InpatientAdmission/" + admission );
            Assert.Equal( day.AddDays( 3 ), (DateTime) stay["DischargeDateTime"] );
            // Day 0 to day 3 now gives a length of stay of 3.
            Assert.Equal( 3, (int) stay["LengthOfStay"] );
            // These asserts fix the names that movement type 18 and facility 101 resolve to.
            Assert.Equal( "COUNTY GENERAL HOSPITAL", (string) stay["TransferFacility"] );
            Assert.Equal( "TRANSFER OUT", (string) stay["DischargeType"] );
        }

        [Fact]
        public void A_discharge_changed_to_a_death_counts_as_a_death_and_records_the_date_of_death()
        {
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( Discharge( patient, admission, ward, day.AddDays( 1 ) ) );
            var discharge = (long) Get( "InpatientAdmission/" + admission )["DischargeCheckOutMovement"];

            // Keeps the discharge time and changes only the type, so the day 1 dashboard row must
            // move the stay from the discharge count to the death count.
            SendOk( new ChangeDischargeMovement { MessageId = "death", AdmissionId = long.Parse( admission ), DischargeId = discharge, DischargeDateTime = day.AddDays( 1 ), FacilityMovementTypeId = 12 } );

            var counts = Get( "AdmissionDischargeDashboard/" + day.AddDays( 1 ).ToString( "yyyy-MM-dd" ) ).Single( x => (string) x["Service"]["ID"] == Specialty );
            Assert.Equal( 1, (int) counts["DeathCount"] );
            Assert.Equal( 0, (int) counts["DischargeCount"] );
            // The banner's date of death is the discharge time, midnight on day 1.
            Assert.Equal( day.AddDays( 1 ), (DateTime) Get( "PatientBanner/" + patient )["DateOfDeath"] );
        }

        /// <summary>
        /// Cancels the discharge and then the admission, checking the state and the push after each
        /// step.
        /// </summary>
        [Fact]
        public void CancelMovement_undoes_a_discharge_and_deletes_an_admission()
        {
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( Discharge( patient, admission, ward, day.AddDays( 1 ) ) );

            // Cancelling the discharge reopens the stay and takes the ward's only bed back, so no
            // bed is free.
            SendOk( Cancel( patient, admission, ward, day.AddDays( 1 ), CancelMovement.TransactionType.Discharge ) );
            Assert.Null( (long?) Get( "InpatientAdmission/" + admission )["DischargeCheckOutMovement"] );
            Assert.Equal( admission, (string) Get( "PatientBanner/" + patient )["CurrentAdmissionId"] );
            Assert.Empty( Get( "AvailableBeds/" + ward.Id ) );
            // That cancel is pushed with the ward ID as AdmittedPatientArrived.
            Assert.Contains( "\"WardLocationId\":\"" + ward.Id + "\",\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.AdmittedPatientArrived, HostClient.ReadLog() );

            // The admission is cancelled at its own time, day, which removes the stay entirely and
            // frees the bed.
            SendOk( Cancel( patient, admission, ward, day, CancelMovement.TransactionType.Admission ) );
            Assert.Empty( Get( "InpatientAdmissions/" + patient ) );
            Assert.Null( (string) Get( "PatientBanner/" + patient )["CurrentAdmissionId"] );
            Assert.Single( Get( "AvailableBeds/" + ward.Id ) );
            Assert.Contains( "\"WardLocationId\":\"" + ward.Id + "\",\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.AdmittedPatientReverted, HostClient.ReadLog() );
        }

        [Fact]
        public void A_second_discharge_is_refused_and_rolls_the_batch_back()
        {
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( Discharge( patient, admission, ward, day.AddDays( 1 ) ) );
            // The new bed goes first in the batch, so if it is gone afterwards, the refused
            // discharge undid it.
            var bed = NewBedMessage( ward.Id );

            var response = Send( bed, Discharge( patient, admission, ward, day.AddDays( 2 ) ) );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            // The first discharge closed the stay, so the second finds no open admission and the
            // error names that admission.
            Assert.Equal( "No open admission " + admission + " for this patient.", response.ResponseCode );
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );
            // The first discharge's time is unchanged.
            Assert.Equal( day.AddDays( 1 ), (DateTime) Get( "InpatientAdmission/" + admission )["DischargeDateTime"] );
        }

        [Fact]
        public void A_discharge_is_not_cancelled_once_its_bed_is_taken()
        {
            var ward = NewWard( 1 );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( Discharge( patient, admission, ward, day.AddDays( 1 ) ) );
            // Another patient now holds the ward's only bed, which the reopened stay would need.
            Admit( NewPatient(), ward, 0, day.AddDays( 2 ) );

            var response = Send( Cancel( patient, admission, ward, day.AddDays( 1 ), CancelMovement.TransactionType.Discharge ) );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            // The refusal comes back as the code CancelMovementFailed rather than a readable
            // message.
            Assert.Equal( "CancelMovementFailed", response.ResponseCode );
            Assert.Equal( day.AddDays( 1 ), (DateTime) Get( "InpatientAdmission/" + admission )["DischargeDateTime"] );
        }

        /// <summary>
        /// Builds a regular discharge with status 1 from the admission's ward; callers change the
        /// type or facility on the result when a test needs to.
        /// </summary>
        private static DischargePatient Discharge( string patient, string admission, Ward ward, DateTime when )
        {
            return new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( admission ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = when, FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 };
        }

        /// <summary>
        /// Builds a cancel for one movement. When is the time of the movement being undone, and
        /// transaction chooses discharge or admission from CancelMovement.TransactionType.
        /// </summary>
        private static CancelMovement Cancel( string patient, string admission, Ward ward, DateTime when, int transaction )
        {
            return new CancelMovement { MessageId = "cancel", PatientId = patient, InpatientAdmissionId = admission, WardLocationId = ward.Id, AdmissionDateTime = when, Transaction = transaction };
        }
    }
}
