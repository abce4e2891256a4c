using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>
    /// The ADT site parameters: those of the seeded division 1 as the site parameter screen loads and saves them, and those
    /// of the seeded division 110 of institution 510, which has none until this test first creates them: created once,
    /// changed, read back, and read by the discharge.
    /// </summary>
    public class SiteParameterTests : AdtTest
    {
        [Fact]
        public void The_site_parameter_screen_loads_the_parameters_of_its_division_and_saves_them_as_a_change()
        {
            // The screen loads the parameters of the signed-in institution; as they have an ID, its save is a
            // ChangeGarralinAdtParameters mapped from them by name (AdtModule.SetupMapper, AdtModule.CreateMaps) with the user's edit.
            var parameters = Get( "GarralinAdtParameters/" + Host.Division );
            Assert.Equal( DivisionId, (string) parameters["Division"]["ID"] );
            var change = parameters.ToObject<ChangeGarralinAdtParameters>();
            change.MessageId = "save";
            change.GarralinAdtParametersId = (long) parameters["ID"];
            change.DivisionId = (string) parameters["Division"]["ID"];
            change.FinalASheetDefaultId = (string) parameters["FinalASheetDefault"]["Id"];
            change.TransferOutBulletin = !change.TransferOutBulletin;

            SendOk( change );

            var saved = Get( "GarralinAdtParameters/" + Host.Division );
            Assert.Equal( (string) parameters["ID"], (string) saved["ID"] );
            Assert.Equal( change.TransferOutBulletin, (bool) saved["TransferOutBulletin"] );
            Assert.Equal( (int) parameters["DaysToDelinquency"], (int) saved["DaysToDelinquency"] );
            Assert.True( (bool) saved["CreateIncompleteChartAtDischarge"] );
        }

        [Fact]
        public void Site_parameters_are_created_once_changed_and_decide_whether_a_discharge_opens_an_incomplete_chart()
        {
            // Nothing in the program removes a division's parameters: the first run over a database creates division 110's,
            // a later run finds them and goes on with the refused second set. The screen creates them for the division of
            // the defaults it loads.
            var defaults = Get( "GarralinAdtParameters/510" );
            if ( (long) defaults["ID"] == 0 )
            {
                var created = SendOk( new CreateGarralinAdtParameters
                {
                    MessageId = "create", DivisionId = long.Parse( (string) defaults["Division"]["ID"] ), CreateIncompleteChartAtDischarge = true, DaysToDelinquency = 30, FinalASheetDefaultId = "2",
                    ClinicalRecordBriefFormatId = 1, MinimumAgeForAdultPatients = 18, TransferInBulletin = true, TimeLengthOfReadmission = 72
                } );
                var parameters = Get( "GarralinAdtParameters/510" );
                Assert.Equal( created, (string) parameters["ID"] );
                Assert.Equal( 30, (int) parameters["DaysToDelinquency"] );
                Assert.Equal( "A SHEET AND FACE SHEET", (string) parameters["FinalASheetDefault"]["Name"] );
                Assert.Equal( "ASHEET", (string) parameters["ClinicalRecordBriefFormat"]["Name"] );
                Assert.True( (bool) parameters["TransferInBulletin"] );
                Assert.Equal( 72, (int) parameters["TimeLengthOfReadmission"] );
            }
            var existing = Get( "GarralinAdtParameters/510" );
            Assert.Equal( "110", (string) existing["Division"]["ID"] );
            var id = (string) existing["ID"];

            var bed = NewBedMessage();
            var response = Send( bed, new CreateGarralinAdtParameters { MessageId = "again", DivisionId = 110 } );
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "DatabaseError", response.ResponseCode );
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );

            SendOk( new ChangeGarralinAdtParameters { MessageId = "change", GarralinAdtParametersId = long.Parse( id ), DivisionId = "110", CreateIncompleteChartAtDischarge = false, DaysToDelinquency = 10, FinalASheetDefaultId = "1", BillPrepTracked = true } );
            var changed = Get( "GarralinAdtParameters/510" );
            Assert.Equal( 10, (int) changed["DaysToDelinquency"] );
            Assert.False( (bool) changed["CreateIncompleteChartAtDischarge"] );
            Assert.True( (bool) changed["BillPrepTracked"] );
            Assert.Equal( "A SHEET ONLY", (string) changed["FinalASheetDefault"]["Name"] );
            Assert.Null( changed["ClinicalRecordBriefFormat"].ToObject<object>() );

            var message = NewWardMessage();
            message.DivisionId = "110";
            var ward = new Ward { Id = SendOk( message ) };
            ward.Beds.Add( long.Parse( SendOk( NewBedMessage( ward.Id ) ) ) );
            var patient = NewPatient();
            var day = UniqueDay();
            var admission = Admit( patient, ward, 0, day );
            SendOk( new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( admission ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = day.AddDays( 1 ), FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 } );
            Assert.Single( Get( "PatientHospitalizations/" + patient ) );
            Assert.Empty( Get( "PatientIncompleteCharts/" + patient ) );
        }
    }
}
