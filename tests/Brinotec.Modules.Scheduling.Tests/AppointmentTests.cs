/*
 * Drives the scheduling server through its messages and reads the results back as JSON. Every test
 * opens its own clinic and patient, books around Monday9, and then checks the appointment through
 * Booked, which requires the patient's Appointments tab and the clinic's schedule to agree on it.
 * Changes that other open schedules must see are checked in the host log. A test records the log's
 * length first, and Pushes looks only at AppointmentsHub lines for that clinic written after that
 * offset. Messages sent together succeed or fail as one, and several tests prove this by showing
 * that a valid message sent before a refused one left nothing behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.Scheduling.Tests
{
    /// <summary>
    /// The schedule's jobs on a patient's appointment, each read back through the patient's Appointments tab and the
    /// clinic's schedule, and the pushes that tell the other open schedules.
    /// </summary>
    public class AppointmentTests : SchedulingTest
    {
        [Fact]
        public void ScheduleAppointment_books_the_patient_and_tells_the_schedules()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            // The log length is taken before the booking, so only pushes written after this offset
            // count.
            var log = HostClient.ReadLog().Length;

            // The booking response's EntityId is the new appointment's id, which is matched
            // against the pushed id below.
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;

            var appointment = Booked( patientId, clinicId );
            Assert.Equal( id, (string) appointment["ID"] );
            Assert.Equal( Monday9, (DateTime) appointment["AppointmentDateTime"] );
            Assert.Equal( BrinotecStatus.Scheduled, Status( appointment ) );
            Assert.Equal( patientId, (string) appointment["Patient"]["ID"] );
            Assert.Equal( "SCHEDULED VISIT", (string) appointment["PurposeOfVisit"]["Name"] );
            Assert.Equal( "1", (string) appointment["ScheduledBy"]["Id"] );
            AssertPushed( log, clinicId, id );
        }

        [Fact]
        public void AvailableSlots_offer_the_places_a_slot_has_left()
        {
            // The clinic has two places per slot, so one booking leaves one place.
            var clinicId = OpenClinic( 2 );
            SendOk( Appointment( NewPatient(), clinicId, Monday9, slots: 2 ) );

            var slots = Slots( clinicId, SearchTime.AM );

            // Only Monday mornings are searched; eight slots come back, all of them on Monday.
            Assert.Equal( 8, slots.Count );
            Assert.All( slots, x => Assert.Equal( DayOfWeek.Monday, ( (DateTime) x["Start"] ).DayOfWeek ) );
            // The booked time has one place left, while the untouched hour before keeps both.
            Assert.Equal( 1, (int) slots.Single( x => (DateTime) x["Start"] == Monday9 )["SlotsRemaining"] );
            Assert.Equal( 2, (int) slots.Single( x => (DateTime) x["Start"] == Monday9.AddHours( -1 ) )["SlotsRemaining"] );
            // The afternoon search offers nothing for this clinic.
            Assert.Empty( Slots( clinicId, SearchTime.PM ) );

            SendOk( Appointment( NewPatient(), clinicId, Monday9, slots: 2 ) );
            // A second booking fills the last place, and the time then stops being offered at all
            // rather than being shown with none left.
            Assert.DoesNotContain( Slots( clinicId, SearchTime.AM ), x => (DateTime) x["Start"] == Monday9 );
        }

        [Fact]
        public void A_full_time_slot_refuses_the_appointment_and_rolls_the_batch_back()
        {
            var clinicId = OpenClinic();
            SendOk( Appointment( NewPatient(), clinicId, Monday9 ) );
            // A valid booking an hour later, sent first in the batch below.
            var earlier = Appointment( NewPatient(), clinicId, Monday9.AddHours( 1 ) );

            // The second message hits the full nine o'clock slot, so the whole batch fails with
            // TimeSlotIsFull.
            var response = Send( earlier, Appointment( NewPatient(), clinicId, Monday9 ) );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "TimeSlotIsFull", response.ResponseCode );
            // The first patient has no appointment, so the first message was rolled back along
            // with the refused one.
            Assert.Empty( PatientAppointments( earlier.PatientId ) );
            Assert.Single( ClinicAppointments( clinicId ) );
        }

        [Fact]
        public void An_overbook_takes_a_place_in_a_full_time_slot()
        {
            var clinicId = OpenClinic();
            SendOk( Appointment( NewPatient(), clinicId, Monday9 ) );
            var patientId = NewPatient();

            // With overbook set, the same full slot takes a second appointment, which is marked
            // OverBook.
            SendOk( Appointment( patientId, clinicId, Monday9, overbook: true ) );

            Assert.True( (bool) Booked( patientId, clinicId )["OverBook"] );
            Assert.Equal( 2, ClinicAppointments( clinicId ).Count() );
        }

        [Fact]
        public void A_full_time_slot_takes_no_ordinary_booking_and_a_fixed_appointment_in_its_place_is_no_overbook()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            SendOk( Appointment( patientId, clinicId, Monday9 ) );

            // The places are the block's, whatever the screen passes.
            var second = Send( Appointment( NewPatient(), clinicId, Monday9, slots: 2 ) );
            // The full slot answers with a warning rather than an error, and nothing is booked.
            Assert.Equal( ResponseType.Warning, second.ResponseType );
            Assert.Single( ClinicAppointments( clinicId ) );

            // FixAppointment on the existing patient's own time leaves OverBook false, even though
            // the slot is full.
            SendOk( new FixAppointment { MessageId = "fix", ScheduledBy = "1", AppointmentDateTime = Monday9, ClinicId = clinicId, PatientId = patientId, LengthOfAppointment = 30, PurposeOfVisitId = "3" } );
            Assert.False( (bool) Booked( patientId, clinicId )["OverBook"] );
        }

        [Fact]
        public void A_time_outside_the_blocks_or_on_a_holiday_is_not_valid()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            // The holiday is a whole number of weeks after the day three days past Week, so its
            // weekday is fixed, and it falls 100 to 5099 weeks ahead. Masking with int.MaxValue
            // clears the hash's sign bit, so the remainder is never negative. For example, a
            // masked hash of 12345 gives 12345 % 5000 = 2345, which is 2445 weeks, or 17115 days
            // plus 3.
            var holiday = Week.AddDays( 7 * ( 100 + ( Guid.NewGuid().GetHashCode() & int.MaxValue ) % 5000 ) + 3 );
            // The holiday name is made unique, and the id returned is kept for the cleanup in
            // finally.
            var holidayId = SendOk( new AddHoliday { MessageId = "holiday", HolidayName = UniqueName( "HOLIDAY " ), HolidayDate = holiday } ).Single().EntityId;
            try
            {
                // Five hours after Monday9 lies outside the clinic's blocks.
                Assert.Equal( "TimeSlotIsNotValid", Send( Appointment( patientId, clinicId, Monday9.AddHours( 5 ) ) ).ResponseCode );
                // Nine o'clock on the holiday is refused while the clinic doesn't schedule on
                // holidays.
                Assert.Equal( "TimeSlotIsNotValid", Send( Appointment( patientId, clinicId, holiday.AddHours( 9 ) ) ).ResponseCode );
                Assert.Empty( PatientAppointments( patientId ) );

                // Turning ScheduleOnHolidays on is what lets the same holiday booking succeed.
                SendOk( new ChangeClinicSchedulingConfig { MessageId = "holidays", ClinicId = clinicId, DisplayIncrementsPerHourId = "2", LengthOfAppointment = 30, MaxOverbooksPerDay = 2, ScheduleOnHolidays = true } );
                SendOk( Appointment( patientId, clinicId, holiday.AddHours( 9 ) ) );
            }
            finally
            {
                // The holiday is removed whatever the asserts did, so it never stays behind for
                // later tests.
                SendOk( new RemoveHoliday { MessageId = "remove", HolidayId = holidayId } );
            }
        }

        [Fact]
        public void A_patient_booked_elsewhere_at_that_time_has_a_conflict()
        {
            var patientId = NewPatient();
            // Each call opens a different clinic, so only the patient's own earlier booking can
            // conflict.
            SendOk( Appointment( patientId, OpenClinic(), Monday9 ) );

            var response = Send( Appointment( patientId, OpenClinic(), Monday9 ) );

            Assert.Equal( "PatientHasConflictingAppointments", response.ResponseCode );
            // The refused booking left only the first appointment in place.
            Assert.Single( PatientAppointments( patientId ) );
        }

        [Fact]
        public void CheckIn_and_its_undo()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;
            // The offset is taken after the booking, so the check-in's push is told apart from the
            // booking's.
            var log = HostClient.ReadLog().Length;

            // The check-in is five minutes after the start, and its other info is stored on the
            // appointment.
            SendOk( new CheckInAppointment { MessageId = "in", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, CheckinTime = Monday9.AddMinutes( 5 ), OtherInfo = "WHEELCHAIR", ProviderId = "2", PurposeOfVisit = "3" } );

            var appointment = Booked( patientId, clinicId );
            Assert.Equal( BrinotecStatus.CheckedIn, Status( appointment ) );
            Assert.Equal( Monday9.AddMinutes( 5 ), (DateTime) appointment["CheckedIn"] );
            Assert.Equal( "1", (string) appointment["CheckInUser"]["Id"] );
            Assert.Equal( "WHEELCHAIR", (string) appointment["Other"] );
            AssertPushed( log, clinicId, id );

            log = HostClient.ReadLog().Length;
            // The undo carries the check-in time exactly as stored, read back from the
            // appointment.
            SendOk( new UndoCheckInAppointment { MessageId = "undo", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, CheckInDateTime = (DateTime) appointment["CheckedIn"] } );

            appointment = Booked( patientId, clinicId );
            Assert.Equal( BrinotecStatus.Scheduled, Status( appointment ) );
            // The undo clears CheckedIn as well as setting the status back.
            Assert.Null( (DateTime?) appointment["CheckedIn"] );
            AssertPushed( log, clinicId, id );
        }

        [Fact]
        public void CheckOut_and_its_undo()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;
            // Check-out needs an appointment that has been checked in first.
            SendOk( new CheckInAppointment { MessageId = "in", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, CheckinTime = Monday9, PurposeOfVisit = "3" } );
            var log = HostClient.ReadLog().Length;

            SendOk( new CheckoutAppointment { MessageId = "out", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, CheckOutTime = Monday9.AddMinutes( 40 ) } );

            var appointment = Booked( patientId, clinicId );
            Assert.Equal( BrinotecStatus.CheckedOut, Status( appointment ) );
            Assert.Equal( Monday9.AddMinutes( 40 ), (DateTime) appointment["CheckedOut"] );
            AssertPushed( log, clinicId, id );

            log = HostClient.ReadLog().Length;
            // Undoing the check-out returns the status to checked in, not to scheduled.
            SendOk( new UndoCheckOutAppointment { MessageId = "undo", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9 } );

            Assert.Equal( BrinotecStatus.CheckedIn, Status( Booked( patientId, clinicId ) ) );
            AssertPushed( log, clinicId, id );
        }

        [Fact]
        public void Cancel_frees_the_place_and_its_undo_books_it_again()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;
            var log = HostClient.ReadLog().Length;

            // Cancel names the appointment by patient, clinic and time rather than by id.
            SendOk( new CancelScheduledAppointment { MessageId = "cancel", PatientId = patientId, ClinicId = clinicId, AppointmentDateTime = Monday9, CancellationReasonId = "2", CancellationRemarks = "MOVED AWAY" } );

            var appointment = Booked( patientId, clinicId );
            Assert.Equal( BrinotecStatus.CancelledByPatient, Status( appointment ) );
            Assert.Equal( "PATIENT REQUEST", (string) appointment["CancellationReason"]["Name"] );
            AssertPushed( log, clinicId, id );
            // The cancelled appointment no longer holds its place, so the slot is offered again.
            Assert.Single( Slots( clinicId, SearchTime.AM ), x => (DateTime) x["Start"] == Monday9 );

            log = HostClient.ReadLog().Length;
            // CancellationType P matches the patient cancellation being undone.
            SendOk( new UndoCancelAppointment { MessageId = "undo", PatientId = patientId, ClinicId = clinicId, AppointmentDateTime = Monday9, CancellationType = "P", LengthOfAppointment = 30, PurposeOfVisitId = "3" } );

            Assert.Equal( BrinotecStatus.Scheduled, Status( Booked( patientId, clinicId ) ) );
            AssertPushed( log, clinicId, id );
        }

        [Fact]
        public void Cancelling_an_appointment_the_clinic_does_not_hold_is_refused()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();

            // Nothing was booked, so no appointment exists at that time to cancel.
            var response = Send( new CancelScheduledAppointment { MessageId = "cancel", PatientId = patientId, ClinicId = clinicId, AppointmentDateTime = Monday9, CancellationReasonId = "2" } );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "AppointmentNotFound", response.ResponseCode );
        }

        [Fact]
        public void Rescheduling_cancels_the_old_appointment_and_books_the_new_one()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            SendOk( Appointment( patientId, clinicId, Monday9 ) );

            // Cancel and rebook travel in one batch. The old appointment stays on record as
            // cancelled, and a new one is booked a day later.
            SendOk(
                new CancelScheduledAppointment { MessageId = "cancel", PatientId = patientId, ClinicId = clinicId, AppointmentDateTime = Monday9, CancellationReasonId = "3" },
                Appointment( patientId, clinicId, Monday9.AddDays( 1 ) ) );

            // Ordered by time, so the cancelled Monday comes before the new booking.
            var appointments = PatientAppointments( patientId ).OrderBy( x => (DateTime) x["AppointmentDateTime"] ).Select( Status ).ToArray();
            Assert.Equal( new[] { BrinotecStatus.CancelledByClinic, BrinotecStatus.Scheduled }, appointments );
        }

        [Fact]
        public void NoShow_and_its_undo()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;
            var log = HostClient.ReadLog().Length;

            // Like cancel, NoShow identifies the appointment by patient, clinic and time.
            SendOk( new NoShowAppointment { MessageId = "noshow", PatientId = patientId, ClinicId = clinicId, AppointmentDateTime = Monday9, NoShowRemarks = "DID NOT COME" } );

            Assert.Equal( BrinotecStatus.NoShow, Status( Booked( patientId, clinicId ) ) );
            AssertPushed( log, clinicId, id );

            log = HostClient.ReadLog().Length;
            SendOk( new UndoNoShowAppointment { MessageId = "undo", PatientId = patientId, ClinicId = clinicId, AppointmentDateTime = Monday9 } );

            Assert.Equal( BrinotecStatus.Scheduled, Status( Booked( patientId, clinicId ) ) );
            AssertPushed( log, clinicId, id );
        }

        [Fact]
        public void Other_info_length_and_fix_change_the_appointment()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;
            var log = HostClient.ReadLog().Length;

            // Both changes travel in one batch, and both push for the same appointment.
            SendOk(
                new ChangeAppointmentOtherInfo { MessageId = "other", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, OtherInfo = "BRING X-RAYS" },
                new EditAppointment { MessageId = "length", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, LengthOfAppointment = 60 } );

            var appointment = Booked( patientId, clinicId );
            Assert.Equal( "BRING X-RAYS", (string) appointment["Other"] );
            Assert.Equal( 60, (int) appointment["LengthOfAppt"] );
            AssertPushed( log, clinicId, id );

            // FixAppointment on a booked time rewrites the purpose, other info and length of the
            // same appointment, and the status stays scheduled.
            SendOk( new FixAppointment { MessageId = "fix", ScheduledBy = "1", AppointmentDateTime = Monday9, ClinicId = clinicId, PatientId = patientId, LengthOfAppointment = 30, PurposeOfVisitId = "4", OtherInfo = "FIXED" } );

            appointment = Booked( patientId, clinicId );
            Assert.Equal( BrinotecStatus.Scheduled, Status( appointment ) );
            Assert.Equal( "UNSCHEDULED VISIT", (string) appointment["PurposeOfVisit"]["Name"] );
            Assert.Equal( "FIXED", (string) appointment["Other"] );
            // The length goes back from 60 to the 30 that the fix sends.
            Assert.Equal( 30, (int) appointment["LengthOfAppt"] );
        }

        [Fact]
        public void Migrating_moves_the_appointment_to_another_clinic()
        {
            var oldClinicId = OpenClinic();
            var newClinicId = OpenClinic();
            var patientId = NewPatient();
            SendOk( Appointment( patientId, oldClinicId, Monday9 ) );
            var log = HostClient.ReadLog().Length;

            // The migration names the old clinic, the time and the new clinic, and sends the
            // length, purpose and slot count with it.
            SendOk( new MigratePatientAppointment { MessageId = "migrate", PatientId = patientId, ClinicId = oldClinicId, NewClinicId = newClinicId, AppointmentDateTime = Monday9, LengthOfAppointment = 30, PurposeOfVisitId = "3", NumberOfSlots = 1 } );

            // The patient holds one appointment a time: it now names the new clinic, and the old clinic's slot is free.
            Assert.Equal( BrinotecStatus.Scheduled, Status( Booked( patientId, newClinicId ) ) );
            Assert.Empty( ClinicAppointments( oldClinicId ) );
            Assert.Single( Slots( oldClinicId, SearchTime.AM ), x => (DateTime) x["Start"] == Monday9 );
            // The push to the new clinic must carry the migration flag followed directly by the
            // old clinic's id, in exactly this serialized order.
            Assert.Contains( "\"WasAppointmentMigrated\":true,\"OldClinicId\":\"" + oldClinicId + "\"", Pushes( log, newClinicId ) );
        }

        [Fact]
        public void A_user_without_the_clinics_privilege_cannot_check_in_and_the_batch_is_rolled_back()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            var id = SendOk( Appointment( patientId, clinicId, Monday9 ) ).Single().EntityId;
            // A second connection logs in as a scheduling user who lacks the clinic's check-in
            // privilege, and it is disposed at the end of the block.
            using ( var clerk = new HostClient() )
            {
                clerk.Login( "SCHED1234", "SCHEDULE#1" );

                // The first message alone would be allowed, but the check-in after it is refused,
                // and the batch yields a single response.
                var response = clerk.Send(
                    new ChangeAppointmentOtherInfo { MessageId = "other", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, OtherInfo = "CLERK WAS HERE" },
                    new CheckInAppointment { MessageId = "in", AppointmentId = id, ClinicId = clinicId, PatientId = patientId, AppointmentDateTime = Monday9, CheckinTime = Monday9 } ).Single();

                Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
                Assert.Equal( "UserIsNotPrivileged", response.ResponseCode );
            }

            var appointment = Booked( patientId, clinicId );
            Assert.Equal( BrinotecStatus.Scheduled, Status( appointment ) );
            // Other is still empty, so the allowed change was rolled back along with the refused
            // check-in.
            Assert.Null( (string) appointment["Other"] );
        }

        [Fact]
        public void The_waiting_list_takes_changes_and_removes_a_patient()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();

            // The add returns the waiting list item's id, which the update and remove below use.
            var itemId = SendOk( new AddPatientToWaitingList { MessageId = "add", PatientId = patientId, ResourceId = clinicId, PriorityId = "1", ReasonAddedToListId = "1", ProviderId = "2", RecallDate = Week, Comments = "ANY MORNING" } ).Single().EntityId;

            var item = WaitingList( clinicId ).Single();
            Assert.Equal( itemId, (string) item["ID"] );
            Assert.Equal( patientId, (string) item["Patient"]["ID"] );
            Assert.Equal( "HIGH", (string) item["Priority"]["Name"] );
            Assert.Equal( "ANY MORNING", (string) item["Comments"] );

            // The update identifies the item by clinic, patient and item id.
            SendOk( new UpdateWaitingListItem { MessageId = "update", ClinicId = clinicId, PatientId = patientId, WaitingListIemId = itemId, PriorityId = "3", ReasonAddedToListId = "2", RecallDate = Week.AddDays( 14 ), Comments = "AFTERNOONS" } );
            item = WaitingList( clinicId ).Single();
            Assert.Equal( "LOW", (string) item["Priority"]["Name"] );
            Assert.Equal( Week.AddDays( 14 ), (DateTime) item["RecallDate"] );
            Assert.Equal( "AFTERNOONS", (string) item["Comments"] );

            SendOk( new RemovePatientFromWaitingList { MessageId = "remove", WaitListItemId = itemId, ResolutionId = "4" } );
            // Removing sets DateRemovedFromList to today, and the item stays on the list.
            Assert.Equal( DateTime.Today, (DateTime) WaitingList( clinicId ).Single()["DateRemovedFromList"] );
        }

        [Fact]
        public void Scheduling_from_the_waiting_list_takes_the_patient_off_it()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            SendOk( new AddPatientToWaitingList { MessageId = "add", PatientId = patientId, ResourceId = clinicId, PriorityId = "2", ReasonAddedToListId = "1" } );
            var schedule = Appointment( patientId, clinicId, Monday9 );
            // This flag makes the booking also take the patient off this clinic's waiting list.
            schedule.RemovePatientFromWaitingList = true;

            SendOk( schedule );

            var item = WaitingList( clinicId ).Single();
            // The booking sets the same removal date that a direct remove sets.
            Assert.Equal( DateTime.Today, (DateTime) item["DateRemovedFromList"] );
        }

        [Fact]
        public void CheckForUpdatedAppointments_lists_what_changed_since_the_last_refresh()
        {
            var clinicId = OpenClinic();
            var patientId = NewPatient();
            // Taken before the booking, so the booking falls after it.
            var before = DateTime.Now;
            SendOk( Appointment( patientId, clinicId, Monday9 ) );
            // The path carries the range's start and end as ticks, then the clinic, and the
            // since-time's ticks are appended below.
            var path = "Appointment/CheckForUpdatedAppointments/" + Week.Ticks + "/" + Week.AddDays( 7 ).Ticks + "/" + clinicId + "/";

            Assert.Equal( patientId, (string) Get( path + before.Ticks ).Single()["Patient"]["ID"] );
            // A since-time five minutes ahead is after every change, so nothing is listed.
            Assert.Empty( Get( path + DateTime.Now.AddMinutes( 5 ).Ticks ) );
        }

        /// <summary>The patient's only appointment in the clinic, the same in the patient's tab and the clinic's schedule.</summary>
        private JToken Booked( string patientId, string clinicId )
        {
            // Single throws unless the patient has exactly one appointment in this clinic, and the
            // next line needs the clinic to hold exactly one for the patient.
            var appointment = PatientAppointments( patientId ).Single( x => (string) x["ClinicId"] == clinicId );
            var inClinic = ClinicAppointments( clinicId ).Single( x => (string) x["PatientId"] == patientId );
            // The two views must agree on every summarized field, and the patient tab's copy is
            // the one returned.
            Assert.Equal( Summary( appointment ), Summary( inClinic ) );
            return appointment;
        }

        private static string Summary( JToken appointment )
        {
            // The fields compared between the two views, joined with a bar; each must be present
            // on both JSON objects.
            return string.Join( "|", new[] { "ID", "AppointmentDateTime", "BrinotecStatus", "CheckedIn", "CheckedOut", "OverBook", "LengthOfAppt", "Other" }.Select( x => appointment[x].ToString() ) );
        }

        private static BrinotecStatus Status( JToken appointment )
        {
            // Converts the JSON status to the enum, so tests compare against BrinotecStatus
            // values.
            return appointment["BrinotecStatus"].ToObject<BrinotecStatus>();
        }

        /// <summary>The slots of next week's Monday that the search for free slots offers in the part of the day.</summary>
        private List<JToken> Slots( string clinicId, SearchTime time )
        {
            // Searches one clinic, Mondays only, within the week starting at Week, limited to the
            // morning or the afternoon by time.
            var search = new SearchSlotParams { Clinics = new List<string> { clinicId }, DayOfWeeks = new List<DayOfWeek> { DayOfWeek.Monday }, StartDate = Week, EndDate = Week.AddDays( 6 ), SearchTime = time };
            // Posted with the host's division in the query string, and the returned JSON array
            // becomes a list.
            return Host.Post<JArray>( "AvailableSlots?div=" + Host.Division, search ).ToList();
        }

        private JToken WaitingList( string clinicId )
        {
            // The clinic's waiting list as JSON; removed items stay in it with their removal date.
            return Get( "ClinicWaitingList/" + clinicId );
        }

        /// <summary>The AppointmentsHub pushes for the clinic written to the log since the offset.</summary>
        private static string Pushes( int log, string clinicId )
        {
            // Only the text after the offset is read, one log line per element.
            var lines = HostClient.ReadLog().Substring( log ).Split( '\n' );
            // A push line is picked up only if its JSON starts with this clinic's id.
            return string.Join( "\n", lines.Where( x => x.Contains( "Push AppointmentsHub.All.say({\"ClinicId\":\"" + clinicId + "\"" ) ) );
        }

        private static void AssertPushed( int log, string clinicId, string appointmentId )
        {
            // Any picked-up line that names the appointment satisfies the check.
            Assert.Contains( "\"AppointmentId\":\"" + appointmentId + "\"", Pushes( log, clinicId ) );
        }
    }
}
