/*
 * Checks the report list and renders reports through the report service, then looks for expected
 * text in the PDF output. Each render test passes a report's full type name and "name=value"
 * parameters to Render. Render builds the render query, signs in a new HostClient, fetches the PDF
 * and joins the text shown by its Tj operators. AssertRows then looks for each expected row in
 * that text. Both sides have all whitespace removed, so line wrapping and spacing in the PDF
 * cannot change a result. The tests share no state besides the name prefixes, and each Render
 * signs in on its own.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Reports.Tests
{
    /// <summary>
    /// The reports through the started host: the report list, and each report rendered by the report service
    /// (ReportService1.svc, as the client's viewer asks for it) to a PDF that lists the rows of its data source, on the
    /// seeded data (stubs/database: 40-adt-4-seed, 90-seed-insurance, 50-scheduling-3-data, 90-seed-reports).
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Namespace prefixes of the report types; Render derives the assembly name by dropping the
        /// last dotted segment of the full name.
        /// </summary>
        private const string Adt = "Brinotec.Modules.Adt.Reports.";
        private const string Insurance = "Brinotec.Modules.PatientInsurance.Reports.";
        private const string Profile = "Brinotec.Modules.PatientProfile.Reports.";
        private const string Scheduling = "Brinotec.Modules.Scheduling.Reports.";

        [Fact]
        public void Reports_lists_the_sections_of_every_report_module()
        {
            using ( var host = SignIn() )
            {
                // ReportName is assembly-qualified ("Type, Assembly"); Split(',')[0] keeps the
                // type, so an entry reads like "ADT Brinotec.Modules.Adt.Reports.AdsReportVista".
                var reports = host.Get( "Reports?div=" + host.Division )
                                  .Select( x => (string) x["Section"]["Name"] + " " + ( (string) x["ReportName"] ).Split( ',' )[0] )
                                  .ToList();

                Assert.Contains( "ADT " + Adt + "AdsReportVista", reports );
                Assert.Contains( "ADT " + Adt + "InpatientServicesByMonth", reports );
                Assert.Contains( "Registration " + Insurance + "PriorAuthorizationReport", reports );
                Assert.Contains( "Registration " + Profile + "InsuranceEnrollmentReport", reports );
                Assert.Contains( "Scheduling " + Scheduling + "NextAvailableAppointmentReport", reports );
                // An exact count of every report this user is offered, so adding or removing a
                // report in any listed section changes it.
                Assert.Equal( 18, reports.Count );
            }

            // A user sees only the sections of the roles he holds.
            using ( var clerk = new HostClient() )
            {
                // A second user with other codes; Distinct folds the repeated section names, so
                // the assertion says every report offered to this user is in the Registration
                // section.
                clerk.Login( "REGIS1234", "REGISTER#1" );
                Assert.Equal( new[] { "Registration" }, clerk.Get( "Reports?div=500" ).Select( x => (string) x["Section"]["Name"] ).Distinct() );
            }
        }

        [Fact]
        public void OperatorsInpatientList_lists_the_patients_admitted_at_the_facility()
        {
            // Each expected string only has to occur somewhere in the squeezed text, so "ward=5
            // NORTH" matches "ward=5NORTH".
            AssertRows( Render( Adt + "OperatorsInpatientList", "rpFacilityId=500" ), "ward=5 NORTH; roombed=502-A; patientname=ADTPATIENT,CHARLIE" );
        }

        [Fact]
        public void InPatientByWard_lists_only_the_chosen_wards()
        {
            AssertRows( Render( Adt + "InPatientByWard", "rpFacilityId=500", "rpWards=101" ), "patientname=ADTPATIENT,CHARLIE" );
            // An empty data source shows up only as the renderer's "0 row(s)" line, which is what
            // the second render checks for.
            AssertRows( Render( Adt + "InPatientByWard", "rpFacilityId=500", "rpWards=102" ), "Data source GetInpatientsDS: 0 row(s)" );
        }

        [Fact]
        public void DischargesByDate_lists_the_discharges_of_the_dates()
        {
            // The two strings are checked separately, so they need not be next to each other in
            // the output.
            AssertRows( Render( Adt + "DischargesByDate", "rpFacilityId=500", "rpStartDate=2024-03-01", "rpEndDate=2024-03-31" ),
                        "dischargedate=2024-03-05 10:00:00; patientname=ADTPATIENT,DELTA", "typeofdischarge=REGULAR" );
        }

        [Fact]
        public void InpatientCodingStatus_counts_the_charts_of_each_month()
        {
            AssertRows( Render( Adt + "InpatientCodingStatus", "rpFacilityId=500", "rpServerId=500", "rpStartDate=2024-03-01", "rpEndDate=2024-03-31" ),
                        "Discharged=1; Coded=0; NotCoded=1; Exported=0; Errors=0; ID=2024-03-01" );
        }

        [Fact]
        public void IncompleteChartsByProvider_lists_the_open_deficiencies_by_provider()
        {
            AssertRows( Render( Adt + "IncompleteChartsByProvider", "rpFacilityId=500" ),
                        "provider=SMITH,JOHN A; patientname=ADTPATIENT,DELTA; hrcn=000104", "deficiency=DISCHARGE SUMMARY" );
        }

        [Fact]
        public void AdsReportVista_lists_the_totals_and_the_statistics_of_the_day()
        {
            // Row counts of two data sources are checked together with sample values from each.
            AssertRows( Render( Adt + "AdsReportVista", "rpFacilityId=500", "rpServerId=500", "rpDate=2024-03-01" ),
                        "Data source ReportAdsTotalsModelsDS: 4 row(s)", "ServiceCategory=Inpatient Totals:", "ServiceName=GENERAL MEDICINE",
                        "Data source AdsDataInpAdmModelDS: 2 row(s)", "PatientHrn=000103; PatientName=ADTPATIENT,CHARLIE" );
        }

        [Fact]
        public void InpatientServicesByMonth_gives_every_part_of_the_month()
        {
            AssertRows( Render( Adt + "InpatientServicesByMonth", "rpFacilityId=500", "rpServerId=500", "rpMonth=2024-03-15" ),
                        "Data source getPart1ACensusDS: 6 row(s)", "adm=2; deaths=0; discharges=1", "Data source getPart1BCensusDS: 4 row(s)",
                        "Data source getPeakAndMinExNewBornDS: 1 row(s)", "month=Mar 2024", "Data source getPartIVCommentsDS: 1 row(s)" );
        }

        [Fact]
        public void InpatientServicesByMonths_gives_the_beds_and_occupancy_of_each_month_of_the_range()
        {
            AssertRows( Render( Adt + "InpatientServicesByMonths", "rpFacilityId=500", "rpStartDate=2024-02-10", "rpEndDate=2024-03-05" ),
                        "Data source getPart1ACensusDS: 6 row(s)", "Data source getPartIIIBedsAndOccupancySPDS: 2 row(s)", "month=Feb 2024", "month=Mar 2024" );
        }

        [Fact]
        public void ASheetVista_shows_the_admission_of_the_patient_and_nothing_for_another_patient()
        {
            AssertRows( Render( Adt + "ASheetVista", "rpFacilityId=500", "rpAdmissionId=1003", "rpPatientId=103" ),
                        "patientname=ADTPATIENT,CHARLIE; hrcn=000103", "ward=5 NORTH" );
            // Same admission but another patient id: nothing must come back, so the report filters
            // on both parameters.
            AssertRows( Render( Adt + "ASheetVista", "rpFacilityId=500", "rpAdmissionId=1003", "rpPatientId=101" ), "Data source GetASheetDS: 0 row(s)" );
        }

        [Fact]
        public void PriorAuthorizationReport_lists_the_authorizations_of_the_encounter_dates()
        {
            AssertRows( Render( Insurance + "PriorAuthorizationReport", "rpFacilityId=500", "rpStartDate=2024-01-01", "rpEndDate=2024-12-31" ),
                        "patientname=INSURED,ALICE; encounterdate=2024-02-01", "authorizationnumber=PA-1" );
        }

        [Fact]
        public void PatientRoutingSlip_lists_the_patients_appointments_of_today()
        {
            AssertRows( Render( Profile + "PatientRoutingSlip", "rpFacilityId=500", "PatientId=30" ),
                        "Data source GetRoutingSlipDS: 1 row(s)", "clinicname=PRIMARY CARE CLINIC" );
        }

        [Fact]
        public void PatientWellnessHandout_names_the_handout_type_and_the_patient()
        {
            AssertRows( Render( Profile + "PatientWellnessHandout", "rpFacilityId=500", "PatientId=30", "rpReportType=2" ),
                        "handouttype=PEDIATRIC; name=REPORT,PATIENT" );
        }

        [Fact]
        public void FaceSheetReportVista_shows_the_patient_with_the_chart_number_at_the_facility()
        {
            AssertRows( Render( Profile + "FaceSheetReportVista", "rpFacilityId=500", "PatientId=30" ),
                        "name=REPORT,PATIENT", "ChartNumber=000030; Facility=BRINOTEC MEDICAL CENTER" );
            AssertRows( Render( Profile + "FaceSheetReportVista", "rpFacilityId=500", "PatientId=9999" ), "Data source GetFaceSheetDS: 0 row(s)" );
        }

        [Fact]
        public void InsuranceEnrollmentReport_lists_the_patients_with_or_without_insurance()
        {
            var without = Render( Profile + "InsuranceEnrollmentReport", "rpFacilityId=500", "ReportType=All Patients", "PatientStatus=All", "InsuranceType=Patients Without Insurance" );
            AssertRows( without, "name=REPORT,PATIENT; printable_ssn=666-00-0130" );
            // The needle is squeezed too, because the rendered text has no whitespace left and an
            // unsqueezed name with a space could never match.
            Assert.DoesNotContain( Squeeze( "INSURED,ALICE" ), without );

            AssertRows( Render( Profile + "InsuranceEnrollmentReport", "rpFacilityId=500", "ReportType=All Patients", "PatientStatus=All", "InsuranceType=Patients With Insurance" ),
                        "name=INSURED,ALICE; printable_ssn=666-00-0301", "subscriber=INSURED,ALICE; type=MEDICARE; insurer_name=MEDICARE" );

            // Railroad and private coverage are told by their own kind, not by a letter anywhere in the key.
            var railroad = Render( Profile + "InsuranceEnrollmentReport", "rpFacilityId=500", "ReportType=All Patients", "PatientStatus=All", "InsuranceType=Patients With Insurance", "ResourceType=Railroad Part A", "ResourceType=Private" );
            AssertRows( railroad, "type=RAIL ROAD", "type=PRIVATE" );
            // Text from other kinds of coverage must not appear when only the railroad and private
            // kinds are chosen.
            Assert.DoesNotContain( Squeeze( "type=MEDICARE" ), railroad );
            Assert.DoesNotContain( Squeeze( "type=THIRD PARTY LIABILITY" ), railroad );
        }

        [Fact]
        public void InsuranceEnrollmentReport_counts_a_patient_of_eighteen_among_the_patients_18_and_under()
        {
            // Six letters drawn from GUID bytes ('A' + byte % 26) give a name that is new on each
            // run, so the row found below is the patient registered here.
            var name = "EIGHTEEN" + new string( Guid.NewGuid().ToByteArray().Take( 6 ).Select( x => (char) ( 'A' + x % 26 ) ).ToArray() );
            // One random number gives both identifiers: for example 123456789 gives SSN 723456789
            // (700000000 + 123456789 % 100000000) and HRN 256789 (100000 + 123456789 % 900000).
            var number = BitConverter.ToUInt32( Guid.NewGuid().ToByteArray(), 0 );
            using ( var host = SignIn() )
            {
                // Registered as the registration screen sends it: eighteen years and a hundred days old.
                var registration = new JObject
                {
                    { "$type", "Brinotec.Modules.PatientProfile.Messages.RegisterPatient, Brinotec.Modules.PatientProfile.Shared" },
                    { "MessageId", "register" }, { "LastName", name }, { "FirstName", "ALPHA" }, { "GenderId", "F" },
                    { "SocialSecurityNumber", ( 700000000 + number % 100000000 ).ToString() }, { "HealthRecordNumber", ( 100000 + number % 900000 ).ToString() },
                    { "DateOfBirth", DateTime.Today.AddYears( -18 ).AddDays( -100 ) }, { "EligibilityStatusId", "D" }, { "BeneficiaryId", "1" }, { "DivisionId", "500" }
                };
                // The message is built as raw JSON with its own $type tag and posted as a
                // one-element array. The first response's ResponseType must be the number 0.
                Assert.Equal( 0, (int) host.Post<JArray>( "CommandService?div=" + host.Division, new JArray( registration ) )[0]["ResponseType"] );
            }

            // The patient is eighteen years and a hundred days old, so this report type must take
            // in a patient of age 18 and not only those under it.
            AssertRows( Render( Profile + "InsuranceEnrollmentReport", "rpFacilityId=500", "ReportType=Patients 18 and Under", "PatientStatus=All", "InsuranceType=Patients Without Insurance" ),
                        "name=" + name + ",ALPHA" );
        }

        [Fact]
        public void YNGReport_shows_the_alternate_resources_when_only_private_coverage_is_chosen()
        {
            AssertRows( Render( Profile + "YNGReport", "rpFacilityId=500", "rpReportType=All Patients", "rpPatients=All", "rvellaToType=Private" ),
                        "name=INSURED,ALICE", "Subreport AlternateResourceReport" );
        }

        [Fact]
        public void YNGReport_lists_the_covered_patients_with_their_insurance_of_those_types()
        {
            var text = Render( Profile + "YNGReport", "rpFacilityId=500", "rpReportType=All Patients", "rpPatients=All", "rvellaToType=Medicare" );
            AssertRows( text, "name=INSURED,ALICE; printable_ssn=666-00-0301", "Subreport ResourceReport", "Type=MEDICARE; Insurer=MEDICARE" );
            Assert.DoesNotContain( Squeeze( "Type=PRIVATE" ), text );
        }

        [Fact]
        public void ClinicScheduleReport_lists_the_appointments_of_the_day()
        {
            // The report is for one date, so the appointment on the following day must not show.
            var text = Render( Scheduling + "ClinicScheduleReport", "rpFacilityId=500", "rpUserId=1", "rpClinics=10", "rpDate=2024-01-15" );
            AssertRows( text, "appointmentdate=3240115.09; patientname=REPORT,PATIENT" );
            Assert.DoesNotContain( Squeeze( "3240116.093" ), text );
        }

        [Fact]
        public void AppointmentsReport_lists_the_appointments_of_the_dates()
        {
            AssertRows( Render( Scheduling + "AppointmentsReport", "rpFacilityId=500", "rpUserId=1", "rpClinics=10", "rpStartDate=2024-01-15", "rpEndDate=2024-01-16" ),
                        "appointmentdate=3240115.09; patientname=REPORT,PATIENT", "appointmentdate=3240116.093; patientname=REPORT,PATIENT" );
        }

        [Fact]
        public void NoShowCancelReport_lists_only_the_no_shows_and_cancellations()
        {
            var text = Render( Scheduling + "NoShowCancelReport", "rpFacilityId=500", "rpUserId=1", "rpClinics=10", "rpStartDate=2024-01-15", "rpEndDate=2024-01-16" );
            AssertRows( text, "appointmentdate=3240116.093; patientname=REPORT,PATIENT; length=30; status=N" );
            Assert.DoesNotContain( Squeeze( "3240115.09" ), text );
        }

        [Fact]
        public void ClinicWorkLoadReport_counts_the_appointments_by_status()
        {
            AssertRows( Render( Scheduling + "ClinicWorkLoadReport", "rpFacilityId=500", "rpUserId=1", "rpClinics=10", "rpStartDate=2024-01-15", "rpEndDate=2024-01-16" ),
                        "clinicname=PRIMARY CARE CLINIC; status=N; appointments=1" );
        }

        [Fact]
        public void WaitingListReport_lists_the_open_entries_of_the_clinic()
        {
            // MinValue and MaxValue, formatted as MM/dd/yyyy, give the widest range the date
            // parameters can take. rpPriorities is repeated to send two values.
            AssertRows( Render( Scheduling + "WaitingListReport", "rpFacilityId=500", "rpUserId=1", "rpClinics=10", "rpPriorities=1", "rpPriorities=2",
                                "rpStartDate=" + DateTime.MinValue.ToString( "MM/dd/yyyy" ), "rpEndDate=" + DateTime.MaxValue.ToString( "MM/dd/yyyy" ),
                                "rpShowResolved=False", "rpPatientId=-1" ),
                        "patientname=REPORT,PATIENT; priority=1; dateadded=2024-01-10" );
        }

        [Fact]
        public void NextAvailableAppointmentReport_gives_the_third_next_available_of_each_clinic()
        {
            AssertRows( Render( Scheduling + "NextAvailableAppointmentReport", "rpFacilityId=500", "rpUserId=1", "rpServerId=500", "rpClinics=10" ),
                        "Data source GetClientModelsDS: 1 row(s)", "ClinicName=PRIMARY CARE CLINIC" );
        }

        [Fact]
        public void PatientAppointmentList_lists_only_the_future_appointments()
        {
            // The far-future appointment must show and the past one must not.
            var text = Render( Scheduling + "PatientAppointmentList", "rpFacilityId=500", "PatientId=30" );
            AssertRows( text, "appointmentdate=3991231.06; patientname=REPORT,PATIENT" );
            Assert.DoesNotContain( Squeeze( "3240115.09" ), text );
        }

        [Fact]
        public void PrintApptLettersReport_prints_the_sample_letter_of_the_clinic()
        {
            AssertRows( Render( Scheduling + "PrintApptLettersReport", "rpFacilityId=500", "rpUserId=1", "rpAppointments=0", "rpLetterType=P", "rpClinicId=10", "rpPatientHrn=" ),
                        "clinicname=PRIMARY CARE CLINIC", "patientname=JOHN,DOE", "This is a reminder of your appointment:", "Please call the clinic if you cannot keep it." );
        }

        [Fact]
        public void PrintApptLettersReport_prints_the_letter_of_each_chosen_appointment_of_the_patient()
        {
            // The patient HRN and the chosen appointment are passed instead of a clinic, and one
            // appointment row is expected back.
            var text = Render( Scheduling + "PrintApptLettersReport", "rpFacilityId=500", "rpUserId=1", "rpAppointments=30||3991231.06", "rpLetterType=P", "rpPatientHrn=000030" );
            AssertRows( text, "Data source AppointmentsDS: 1 row(s)", "name=REPORT,PATIENT", "This is a reminder of your appointment:",
                        "clinicname=PRIMARY CARE CLINIC; letterid=1; clinicid=10; appointmentdate=3991231.06; patientname=REPORT,PATIENT; patientid=30; status=FUTURE" );
        }

        [Fact]
        public void PrintLettersReport_asks_for_the_letter_type_and_the_appointments_of_the_users_clinics_and_prints_their_letters()
        {
            var report = Scheduling + "PrintLettersReport";
            // Without the letter type and appointments, Render throws. HostClient's error message
            // holds the response body, which must name both missing parameters.
            var refused = Record.Exception( () => Render( report, "rpFacilityId=500", "rpUserId=1" ) );
            Assert.Contains( "rpAppointments, rpLetterType", refused.Message );
            using ( var host = SignIn() )
            {
                // op=parameters asks for the parameter list. The assembly-qualified report name is
                // built here by hand, in the same form Render derives.
                var offered = host.GetText( "ReportService1.svc?op=parameters&p:rpFacilityId=500&p:rpUserId=1&report=" +
                                            Uri.EscapeDataString( report + ", Brinotec.Modules.Scheduling.Reports" ) );
                // The offered XML is squeezed because AssertRows looks for squeezed rows;
                // attribute spacing is then ignored on both sides.
                AssertRows( Squeeze( offered ), "<available value=\"P\" label=\"PRE-APPOINTMENT\" />",
                            "<available value=\"30||3240116.093\" label=\"PRIMARY CARE CLINIC 2024-01-16 09:30:00 PATIENT REPORT\" />",
                            "<available value=\"30||3991231.06\"" );
            }

            // rpAppointments is repeated to choose two appointments, and both must come back as
            // rows of AppointmentsDS.
            AssertRows( Render( report, "rpFacilityId=500", "rpUserId=1", "rpLetterType=P", "rpAppointments=30||3240116.093", "rpAppointments=30||3991231.06" ),
                        "Data source AppointmentsDS: 2 row(s)", "rowid=30||3240116.093; clinicname=PRIMARY CARE CLINIC; letterid=1",
                        "rowid=30||3991231.06; clinicname=PRIMARY CARE CLINIC; letterid=1", "This is a reminder of your appointment:" );
        }

        /// <summary>
        /// Returns a newly signed-in client that the caller owns and must dispose; Render and the
        /// tests use it inside using.
        /// </summary>
        private static HostClient SignIn()
        {
            var host = new HostClient();
            host.Login( "BRINO1234", "BRINOTEC#1" );
            return host;
        }

        /// <summary>
        /// The text lines of the PDF the report service renders for the report and parameter values ("name=value",
        /// repeated for each value of a multi-value parameter), whitespace dropped (the renderer wraps long lines).
        /// </summary>
        private static string Render( string report, params string[] parameters )
        {
            // For "Brinotec.Modules.Scheduling.Reports.PrintLettersReport", the last segment has
            // 18 characters, so Substring keeps length minus 19 and drops the dot too. The report
            // parameter becomes "…PrintLettersReport, Brinotec.Modules.Scheduling.Reports".
            var query = "ReportService1.svc?op=render&format=PDF&report=" + Uri.EscapeDataString( report + ", " + report.Substring( 0, report.Length - 1 - report.Split( '.' ).Last().Length ) );
            foreach ( var parameter in parameters )
            {
                // The split is at the first '=', so a value may itself hold '=' and
                // "rpPatientHrn=" sends an empty value. A parameter without '=' gives -1, and
                // Substring throws.
                var split = parameter.IndexOf( '=' );
                // Each parameter goes out as a separate "p:" pair, so a repeated name sends one
                // value each time.
                query += "&p:" + Uri.EscapeDataString( parameter.Substring( 0, split ) ) + "=" + Uri.EscapeDataString( parameter.Substring( split + 1 ) );
            }

            using ( var host = SignIn() )
            {
                var pdf = host.GetText( query );
                // Any answer that does not begin with the PDF 1.4 header fails here instead of
                // being searched for rows.
                Assert.StartsWith( "%PDF-1.4", pdf );
                // Each match takes the string operand of a Tj text operator on one line; since '.'
                // skips newlines, a match cannot span lines. Backslashes of PDF string escapes are
                // dropped, and the pieces are joined with nothing between them, so an expected row
                // may run across several shown lines.
                return Squeeze( string.Concat( Regex.Matches( pdf, @"\((.*)\) Tj" ).Cast<Match>().Select( x => x.Groups[1].Value.Replace( "\\", "" ) ) ) );
            }
        }

        private static void AssertRows( string text, params string[] expected )
        {
            foreach ( var row in expected )
            {
                // Rows are checked one by one and in no particular order; the first missing one
                // fails the test.
                Assert.Contains( Squeeze( row ), text );
            }
        }

        private static string Squeeze( string text )
        {
            // \s takes spaces, tabs and line breaks alike, so "ward=5 NORTH" becomes
            // "ward=5NORTH".
            return Regex.Replace( text, @"\s", "" );
        }
    }
}
