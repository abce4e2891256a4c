using System;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>
    /// The ADT site parameters of a division (the seeded division 110 of institution 510, which has none until this test
    /// creates them): created once, changed, read back, and read by the discharge.
    /// </summary>
    public class SiteParameterTests : AdtTest
    {
        [Fact]
        public void Site_parameters_are_created_once_changed_and_decide_whether_a_discharge_opens_an_incomplete_chart()
        {
            var id = SendOk( new CreateGarralinAdtParameters
            {
                MessageId = "create", DivisionId = 110, CreateIncompleteChartAtDischarge = true, DaysToDelinquency = 30, FinalASheetDefaultId = "2",
                ClinicalRecordBriefFormatId = 1, MinimumAgeForAdultPatients = 18, TransferInBulletin = true, TimeLengthOfReadmission = 72
            } );
            var parameters = Get( "GarralinAdtParameters/510" );
            Assert.Equal( id, (string) parameters["ID"] );
            Assert.Equal( "110", (string) parameters["Division"]["ID"] );
            Assert.Equal( 30, (int) parameters["DaysToDelinquency"] );
            Assert.Equal( "A SHEET AND FACE SHEET", (string) parameters["FinalASheetDefault"]["Name"] );
            Assert.Equal( "ASHEET", (string) parameters["ClinicalRecordBriefFormat"]["Name"] );
            Assert.True( (bool) parameters["TransferInBulletin"] );
            Assert.Equal( 72, (int) parameters["TimeLengthOfReadmission"] );

            var bed = NewBedMessage();
            var response = Send( bed, new CreateGarralinAdtParameters { MessageId = "again", DivisionId = 110 } );
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "DatabaseError", response.ResponseCode );
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );

            SendOk( new ChangeGarralinAdtParameters { MessageId = "change", GarralinAdtParametersId = long.Parse( id ), DivisionId = "110", CreateIncompleteChartAtDischarge = false, DaysToDelinquency = 10, FinalASheetDefaultId = "1", BillPrepTracked = true } );
            parameters = Get( "GarralinAdtParameters/510" );
            Assert.Equal( 10, (int) parameters["DaysToDelinquency"] );
            Assert.False( (bool) parameters["CreateIncompleteChartAtDischarge"] );
            Assert.True( (bool) parameters["BillPrepTracked"] );
            Assert.Equal( "A SHEET ONLY", (string) parameters["FinalASheetDefault"]["Name"] );
            Assert.Null( parameters["ClinicalRecordBriefFormat"].ToObject<object>() );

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
