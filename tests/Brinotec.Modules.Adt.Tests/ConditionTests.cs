/*
 * Toggles the seriously ill and do-not-resuscitate flags on an admitted patient and reads the
 * combined condition code back through the current admission.
 */
using System.Linq;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Signals;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>The inpatient list's seriously ill and do-not-resuscitate toggles on the patient's condition.</summary>
    public class ConditionTests : AdtTest
    {
        /// <summary>
        /// Walks all four states, each toggle flipping one flag: S with seriously ill alone, B with
        /// both, D once seriously ill is cleared, and none once both are cleared.
        /// </summary>
        [Fact]
        public void The_toggles_set_and_clear_seriously_ill_and_do_not_resuscitate_together()
        {
            var patient = NewPatient();
            var admission = Admit( patient, NewWard( 1 ), 0, UniqueDay() );
            var seriouslyIll = new ToggleSeriouslyIll { MessageId = "ill", PatientId = patient };
            var doNotResuscitate = new ToggleDoNotResuscitate { MessageId = "dnr", PatientId = patient };

            // The toggle returns the patient ID, not an admission ID.
            Assert.Equal( patient, SendOk( seriouslyIll ) );
            Assert.Equal( "S", Condition( admission ) );
            SendOk( doNotResuscitate );
            Assert.Equal( "B", Condition( admission ) );
            SendOk( seriouslyIll );
            Assert.Equal( "D", Condition( admission ) );
            SendOk( doNotResuscitate );
            Assert.Null( Condition( admission ) );
            // The toggles are pushed as a demographic change on the patient's admission.
            Assert.Contains( "\"InatientAdmissionId\":\"" + admission + "\",\"Action\":" + (int) InpatientAdmissionAction.PatientDemographicChanged, HostClient.ReadLog() );
        }

        /// <summary>The condition code the inpatient list shows for the admission's patient.</summary>
        private string Condition( string admission )
        {
            // A condition with no values is returned as null, so the last check can tell no flag
            // from any code.
            var condition = Get( "CurrentInpatientAdmission/" + admission )["Patient"]["Condition"];
            return condition.HasValues ? (string) condition["Id"] : null;
        }
    }
}
