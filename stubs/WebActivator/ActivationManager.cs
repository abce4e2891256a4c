// Stand-in for WebActivator's ActivationManager (the package is not served): ASP.NET starts it, it runs the named methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;

[assembly: PreApplicationStartMethod(typeof(WebActivator.ActivationManager), "Run")]

namespace WebActivator
{
    /// <summary>
    /// ASP.NET calls <see cref="Run"/> before Application_Start (through System.Web's own
    /// PreApplicationStartMethod attribute on this assembly). It runs every WebActivator start
    /// method of the application's bin assemblies, and their shutdown methods when the
    /// application's domain unloads (Mono's hosting environment does not stop registered objects,
    /// so the domain's own event is used).
    /// </summary>
    public static class ActivationManager
    {
        private static bool hasRun;

        public static void Run()
        {
            if (hasRun)
            {
                return;
            }

            hasRun = true;
            var assemblies = GetAssemblies().ToList();
            foreach (var attribute in GetAttributes<PreApplicationStartMethodAttribute>(assemblies))
            {
                attribute.InvokeMethod();
            }

            var shutdownMethods = GetAttributes<ApplicationShutdownMethodAttribute>(assemblies);
            AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
            {
                foreach (var attribute in shutdownMethods)
                {
                    attribute.InvokeMethod();
                }
            };
        }

        private static List<T> GetAttributes<T>(IEnumerable<Assembly> assemblies) where T : Attribute
        {
            return assemblies.SelectMany(a => a.GetCustomAttributes(typeof(T), false).Cast<T>()).ToList();
        }

        /// <summary>The assemblies of the application's bin folder (or base directory outside ASP.NET) that use WebActivator.</summary>
        private static IEnumerable<Assembly> GetAssemblies()
        {
            var directory = HostingEnvironment.IsHosted ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(directory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    continue;
                }

                if (assembly.GetReferencedAssemblies().Any(n => n.Name == "WebActivator"))
                {
                    yield return assembly;
                }
            }
        }
    }
}
