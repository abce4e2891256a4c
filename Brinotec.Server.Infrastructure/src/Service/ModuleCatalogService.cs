/*
 * Produces a XAML ModuleCatalog element for the client. It filters the fixed Modules table by the
 * user's roles, keeping the table's order. Each remaining module becomes a ModuleInfo with its
 * package reference, name, assembly-qualified type and on-demand initialization.
 */
using System.Linq;
using System.Xml.Linq;
using Brinotec.Common.Models;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Builds the client's Prism module catalog: every client module the user's roles open, each
    /// loaded on demand from its package.
    /// </summary>
    public class ModuleCatalogService : IModuleCatalogService
    {
        /// <summary>
        /// Becomes the document's default xmlns, while ModuleCatalog and ModuleInfo live in the
        /// Modularity prefix's namespace.
        /// </summary>
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Modularity = "clr-namespace:Microsoft.Practices.Prism.Modularity;assembly=Microsoft.Practices.Prism";

        /// <summary>
        /// Module name, assembly, module class and the roles that open it (none: every user).
        /// </summary>
        private static readonly ClientModule[] Modules =
        {
            new ClientModule("PatientWorkspaceModule", "Brinotec.Modules.PatientWorkspace", "PatientWorkspaceModule"),
            new ClientModule("PatientProfileModule", "Brinotec.Modules.PatientProfile", "PatientProfileModule"),
            new ClientModule("PatientInsuranceModule", "Brinotec.Modules.PatientInsurance", "PatientInsuranceModule"),
            new ClientModule("AdtModule", "Brinotec.Modules.Adt", "AdtModule", "AdtClerk", "AdtCoder", "AdtSupervisor", "AdtNonClinical"),
            new ClientModule("SchedulingModule", "Brinotec.Modules.Scheduling", "SchedulingModule", "SchedulingClerk", "SchedulingSupervisor"),
            new ClientModule("ReportsModule", "Brinotec.Modules.Reports", "ReportsModule"),
            new ClientModule("ConfigurationWorkspaceModule", "Brinotec.Modules.ConfigurationWorkspace", "ConfigurationWorkspaceModule")
        };

        public XElement GetModuleCatalog(User user)
        {
            return new XElement(
                Modularity + "ModuleCatalog",
                new XAttribute("xmlns", Presentation.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "Modularity", Modularity.NamespaceName),
                Modules.Where(m => m.Roles.Length == 0 || m.Roles.Intersect(user.Roles).Any())
                    .Select(m => new XElement(
                        Modularity + "ModuleInfo",
                        new XAttribute("Ref", m.Assembly + ".xap"),
                        new XAttribute("ModuleName", m.Name),
                        new XAttribute("ModuleType", m.Assembly + "." + m.TypeName + ", " + m.Assembly + ", Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                        new XAttribute("InitializationMode", "OnDemand"))));
        }

        /// <summary>
        /// When no roles are passed, params leaves Roles as an empty array, never null, which the
        /// Length check relies on.
        /// </summary>
        private class ClientModule
        {
            public ClientModule(string name, string assembly, string typeName, params string[] roles)
            {
                Name = name;
                Assembly = assembly;
                TypeName = typeName;
                Roles = roles;
            }

            public string Name { get; private set; }
            public string Assembly { get; private set; }
            public string TypeName { get; private set; }
            public string[] Roles { get; private set; }
        }
    }
}
