using System;
using Microsoft.Practices.Prism.Modularity;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// Names the module a navigation or workspace item belongs to and how that module starts. The
    /// item itself is exported by the [InheritedExport] of its interface (ContractType), so this
    /// attribute adds no second export.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : Attribute
    {
        public ModuleExportAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        public Type ContractType { get; private set; }

        public string DependsOnModuleNamed { get; set; }

        public InitializationMode InitializationMode { get; set; }
    }
}
