/*
 * Declares eligibility checks per patient id; insurerType defaults to null, so callers may leave
 * it out.
 */
namespace Brinotec.Modules.PatientInsurance.Services
{
	using Models;

	public interface IPatientEligibilities
	{
		bool IsEligible(long patientId, string insurerType = null);
		bool IsDependant(long patientId);
		bool PrivateInsuranceStartedBeforeAob(long patientId, System.DateTime aobDate);
		AlternateResource GetActiveMedicare(long patientId);
	}
}
