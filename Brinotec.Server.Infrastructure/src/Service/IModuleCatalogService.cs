/*
 * Builds the module catalog for a given user as an XML element.
 */
using System.Xml.Linq;
using Brinotec.Common.Models;

namespace Brinotec.Infrastructure.Service
{
    public interface IModuleCatalogService
    {
        XElement GetModuleCatalog(User user);
    }
}
