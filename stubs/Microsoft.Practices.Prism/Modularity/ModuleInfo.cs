// Stand-in for Prism 4's module descriptions: IModule, ModuleInfo, ModuleState, InitializationMode.
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module's entry point, called once when the module manager initializes it.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        /// <summary>
        /// Initialized when the module manager runs.
        /// </summary>
        WhenAvailable,

        /// <summary>
        /// Initialized only when LoadModule asks for it.
        /// </summary>
        OnDemand
    }

    public enum ModuleState
    {
        NotStarted,
        LoadingTypes,
        ReadyForInitialization,
        Initializing,
        Initialized
    }

    /// <summary>
    /// A module as the catalog knows it: its name, type, where its assembly comes from (Ref), what it depends on and how
    /// far it has been loaded.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo()
        {
            this.DependsOn = new Collection<string>();
        }

        public ModuleInfo(string name, string type) : this()
        {
            this.ModuleName = name;
            this.ModuleType = type;
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// The module class, assembly-qualified or by full name.
        /// </summary>
        public string ModuleType { get; set; }

        /// <summary>
        /// Where the module's assembly comes from: a package or assembly file name whose base name is the assembly name.
        /// </summary>
        public string Ref { get; set; }

        public Collection<string> DependsOn { get; set; }

        public InitializationMode InitializationMode { get; set; }

        public ModuleState State { get; set; }
    }
}
