using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Brinotec.Infrastructure.Util
{
    /// <summary>
    /// The assemblies of the application's bin folder, loaded once.
    /// </summary>
    public static class AssemblyLocator
    {
        private static readonly Lazy<List<Assembly>> BinFolderAssemblies = new Lazy<List<Assembly>>(Load);

        public static IEnumerable<Assembly> GetBinFolderAssemblies()
        {
            return BinFolderAssemblies.Value;
        }

        private static List<Assembly> Load()
        {
            // Outside a web host (tests, tools) the bin folder is the application's own folder.
            var binFolder = HttpRuntime.AppDomainAppId != null ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory;
            var assemblies = new List<Assembly>();
            foreach (var file in Directory.GetFiles(binFolder, "*.dll").OrderBy(x => x))
            {
                try
                {
                    assemblies.Add(Assembly.Load(AssemblyName.GetAssemblyName(file)));
                }
                catch (BadImageFormatException)
                {
                    // not a managed assembly
                }
            }

            return assemblies;
        }
    }
}
