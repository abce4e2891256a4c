using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Services
{
    /// <summary>
    /// Supplies registration parameters, either the enterprise defaults or those for a given site.
    /// </summary>
    public interface IRegistrationParametersService
    {
        /// <summary>
        /// Gets the registeration parameters for the Enterprise based on the user logged.
        /// </summary>
        /// <returns></returns>
        RegistrationParameters DefaultParameters();

        /// <summary>
        /// Gets the registration parameters based on institution.
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        RegistrationParameters ParametersForInstitution( string siteId );
    }
}
