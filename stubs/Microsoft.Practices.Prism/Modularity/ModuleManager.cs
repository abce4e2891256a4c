// Stand-in for Prism 4's ModuleManager: loads the catalog's modules and their dependencies and has them initialized. The
// module assemblies are already on this machine, so "downloading" a module loads its assembly from the application folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleManager
    {
        /// <summary>
        /// Loads and initializes every WhenAvailable module of the catalog.
        /// </summary>
        void Run();

        /// <summary>
        /// Loads and initializes the named module, after the modules it depends on.
        /// </summary>
        void LoadModule(string moduleName);

        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }

    /// <summary>
    /// Creates a loaded module's instance and calls its Initialize.
    /// </summary>
    public interface IModuleInitializer
    {
        void Initialize(ModuleInfo moduleInfo);
    }

    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
        public ModuleDownloadProgressChangedEventArgs(ModuleInfo moduleInfo, long bytesReceived, long totalBytesToReceive)
        {
            this.ModuleInfo = moduleInfo;
            this.BytesReceived = bytesReceived;
            this.TotalBytesToReceive = totalBytesToReceive;
        }

        public ModuleInfo ModuleInfo { get; private set; }

        public long BytesReceived { get; private set; }

        public long TotalBytesToReceive { get; private set; }
    }

    /// <summary>
    /// Raised once for each module the manager loads, with Error set when it failed. A handler that deals with the
    /// error sets IsErrorHandled; otherwise LoadModule throws it.
    /// </summary>
    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo, Exception error)
        {
            this.ModuleInfo = moduleInfo;
            this.Error = error;
        }

        public ModuleInfo ModuleInfo { get; private set; }

        public Exception Error { get; private set; }

        public bool IsErrorHandled { get; set; }
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer moduleInitializer;
        private readonly IModuleCatalog moduleCatalog;
        private readonly ILoggerFacade loggerFacade;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog, ILoggerFacade loggerFacade)
        {
            this.moduleInitializer = moduleInitializer;
            this.moduleCatalog = moduleCatalog;
            this.loggerFacade = loggerFacade;
        }

        public event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        protected IModuleCatalog ModuleCatalog
        {
            get { return this.moduleCatalog; }
        }

        public virtual void Run()
        {
            foreach (var module in this.moduleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable))
            {
                this.Load(module, new List<string>());
            }
        }

        public void LoadModule(string moduleName)
        {
            this.Load(this.Find(moduleName), new List<string>());
        }

        /// <summary>
        /// Brings the module's assembly in. Here the assembly is local: it is loaded and reported as fully received.
        /// </summary>
        protected virtual void LoadModuleTypes(ModuleInfo moduleInfo)
        {
            this.OnModuleAssemblyLoaded(moduleInfo, ResolveModuleAssembly(moduleInfo));
        }

        /// <summary>
        /// Reports the module's assembly as received in full, its size being the assembly file's.
        /// </summary>
        protected virtual void OnModuleAssemblyLoaded(ModuleInfo moduleInfo, Assembly assembly)
        {
            var size = string.IsNullOrEmpty(assembly.Location) ? 0 : new FileInfo(assembly.Location).Length;
            var handler = this.ModuleDownloadProgressChanged;
            if (handler != null)
            {
                handler(this, new ModuleDownloadProgressChangedEventArgs(moduleInfo, size, size));
            }
        }

        /// <summary>
        /// The module's assembly: the one that defines ModuleType if that type can be found, else the assembly named by
        /// Ref's base name, from the application folder.
        /// </summary>
        protected static Assembly ResolveModuleAssembly(ModuleInfo moduleInfo)
        {
            if (!string.IsNullOrEmpty(moduleInfo.ModuleType))
            {
                var type = Type.GetType(moduleInfo.ModuleType, false)
                           ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(moduleInfo.ModuleType, false)).FirstOrDefault(t => t != null);
                if (type != null)
                {
                    return type.Assembly;
                }
            }

            if (string.IsNullOrEmpty(moduleInfo.Ref))
            {
                throw new FileNotFoundException(string.Format("Module {0} names neither a known ModuleType nor a Ref.", moduleInfo.ModuleName));
            }

            var assemblyName = Path.GetFileNameWithoutExtension(moduleInfo.Ref.Split('?')[0].Replace('\\', '/').Split('/').Last());
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : Assembly.Load(new AssemblyName(assemblyName));
        }

        private ModuleInfo Find(string moduleName)
        {
            var matches = this.moduleCatalog.Modules.Where(m => m.ModuleName == moduleName).ToList();
            if (matches.Count != 1)
            {
                throw new InvalidOperationException(matches.Count == 0
                    ? string.Format("Module {0} is not in the module catalog.", moduleName)
                    : string.Format("Module {0} is in the module catalog more than once.", moduleName));
            }

            return matches[0];
        }

        private void Load(ModuleInfo module, List<string> loadingPath)
        {
            if (module.State == ModuleState.Initialized)
            {
                return;
            }

            Exception error = null;
            try
            {
                if (loadingPath.Contains(module.ModuleName))
                {
                    throw new InvalidOperationException("Modules depend on each other in a cycle: " + string.Join(" -> ", loadingPath.Concat(new[] { module.ModuleName })));
                }

                loadingPath.Add(module.ModuleName);
                foreach (var dependency in module.DependsOn)
                {
                    var dependencyModule = this.Find(dependency);
                    this.Load(dependencyModule, loadingPath);
                    if (dependencyModule.State != ModuleState.Initialized)
                    {
                        throw new InvalidOperationException(string.Format("Module {0} depends on {1}, which did not load.", module.ModuleName, dependency));
                    }
                }

                loadingPath.Remove(module.ModuleName);

                if (module.State == ModuleState.NotStarted)
                {
                    module.State = ModuleState.LoadingTypes;
                    this.LoadModuleTypes(module);
                    module.State = ModuleState.ReadyForInitialization;
                }

                module.State = ModuleState.Initializing;
                this.moduleInitializer.Initialize(module);
                module.State = ModuleState.Initialized;
            }
            catch (Exception ex)
            {
                error = ex;
                if (module.State != ModuleState.Initialized)
                {
                    module.State = ModuleState.NotStarted;
                }

                if (this.loggerFacade != null)
                {
                    this.loggerFacade.Log(string.Format("Module {0} failed to load: {1}", module.ModuleName, ex), Category.Exception, Priority.High);
                }
            }

            var args = new LoadModuleCompletedEventArgs(module, error);
            var handler = this.LoadModuleCompleted;
            if (handler != null)
            {
                handler(this, args);
            }

            if (error != null && !args.IsErrorHandled)
            {
                throw new InvalidOperationException(string.Format("Module {0} failed to load.", module.ModuleName), error);
            }
        }
    }
}
