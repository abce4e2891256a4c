/*
 * Serves the list of server configurations held by the facility configuration service to clients
 * choosing where to log in. Each entry is converted into a ConfiguredFacility model through
 * AutoMapper's static mapper.
 */
namespace Brinotec.Common.Resources
{
    using System.Collections.Generic;
    using System.Linq;
    using AutoMapper;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Service;

    using System.Web.Http;

    /// <summary>
    /// Encapsulates set of configuration data that has info about the DBs that are set up for this applicaiton
    /// </summary>
    public class ConfiguredFacilityController : ApiController
    {
        /// <summary>   The FAC. </summary>
        private readonly IFacilityConfigurationService facilityConfigurationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguredFacilityController" /> class.
        /// </summary>
        /// <param name="facilityConfigurationService">The facility configuration service.</param>
        public ConfiguredFacilityController(IFacilityConfigurationService facilityConfigurationService)
        {
            // The injected service is the controller's only state. Get reads from it on every
            // call, so nothing is cached here.
            this.facilityConfigurationService = facilityConfigurationService;
        }

        /// <summary>
        /// Get a list of the sites that are set up on the application server
        /// </summary>
        /// <returns> a list of sites that are set up to be used for login</returns>
        [ApiDoc("Get a list of the databases set up on the application server")]
        public IList<ConfiguredFacility> Get()
        {
            // This needs a ServerConfiguration-to-ConfiguredFacility map already registered with
            // the static Mapper. ToArray materializes the mapped sequence so that an IList is
            // returned.
            return Mapper.Map<IEnumerable<Infrastructure.Core.ServerConfiguration>, IEnumerable<ConfiguredFacility>>(this.facilityConfigurationService.Get()).ToArray();
        }
    }
}
