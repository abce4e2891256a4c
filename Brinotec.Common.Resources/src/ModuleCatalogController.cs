/*
 * Returns the portal's module catalog as XML for the user supplied to the controller, handing all
 * the work to the module catalog service.
 */
namespace Brinotec.Common.Resources
{
    using System.Xml.Linq;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Service;
    using System.Web.Http;

    /// <summary>
    /// Encapulates operation for getting the module catalog for the portal
    /// </summary>
    public class ModuleCatalogController : ApiController
    {
        /// <summary>
        /// The module catalog service.
        /// </summary>
        private readonly IModuleCatalogService moduleCatalog;

        /// <summary>
        /// The user.
        /// </summary>
        private readonly User user;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleCatalogController" /> class.
        /// </summary>
        /// <param name="moduleCatalog">The module catalog service.</param>
        /// <param name="user">The user.</param>
        public ModuleCatalogController(IModuleCatalogService moduleCatalog, User user)
        {
            this.moduleCatalog = moduleCatalog;
            // The User comes through the constructor, so the user the catalog is built for depends
            // on what the container supplies for this request.
            this.user = user;
        }

        #region GET methods

        /// <summary>
        /// Gets the specific IModuleCatalog.
        /// </summary>
        /// <returns> the module catalog</returns>
        public XElement Get()
        {
            // The XElement is returned as the service built it, and Web API's formatter serializes
            // it.
            return this.moduleCatalog.GetModuleCatalog(this.user);
        }
        #endregion
    }
}
