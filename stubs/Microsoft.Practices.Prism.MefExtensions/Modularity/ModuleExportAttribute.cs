// Stand-in for Prism 4's MEF module export: ModuleExportAttribute exports an IModule with its name, type, initialization mode
// and dependencies as metadata, read through IModuleExport.
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    public interface IModuleExport
    {
        string ModuleName { get; }

        Type ModuleType { get; }

        InitializationMode InitializationMode { get; }

        [DefaultValue(null)]
        string[] DependsOnModuleNames { get; }
    }

    /// <summary>
    /// Exports the class as an IModule; its module name is the class name unless one is given.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType) : this(moduleType.Name, moduleType)
        {
        }

        public ModuleExportAttribute(string moduleName, Type moduleType) : base(typeof(IModule))
        {
            this.ModuleName = moduleName;
            this.ModuleType = moduleType;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }

        public InitializationMode InitializationMode { get; set; }

        public string[] DependsOnModuleNames { get; set; }
    }
}
