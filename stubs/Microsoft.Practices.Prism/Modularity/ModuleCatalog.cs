// Stand-in for Prism 4's ModuleCatalog: the list of modules, filled in code or from the catalog XAML the server sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules
        {
            get
            {
                lock (this.modules)
                {
                    // This stub hands out a copy made under the lock, so modules added later never
                    // show up in an earlier result; Prism's own catalog returns a live query over
                    // its items and groups instead.
                    return this.modules.ToArray();
                }
            }
        }

        public void AddModule(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
            {
                throw new ArgumentNullException("moduleInfo");
            }

            lock (this.modules)
            {
                this.modules.Add(moduleInfo);
            }
        }

        /// <summary>
        /// Reads a catalog written in Prism's XAML form: a ModuleCatalog root holding ModuleInfo elements (directly or inside
        /// ModuleInfoGroup elements, whose Ref and InitializationMode their modules take), each with the attributes
        /// ModuleName, ModuleType, Ref and InitializationMode and an optional ModuleInfo.DependsOn element listing module
        /// names as String elements. Element namespaces are not looked at.
        /// </summary>
        public static ModuleCatalog CreateFromXaml(Stream xamlStream)
        {
            if (xamlStream == null)
            {
                throw new ArgumentNullException("xamlStream");
            }

            var root = XDocument.Load(xamlStream).Root;
            if (root == null || root.Name.LocalName != "ModuleCatalog")
            {
                throw new InvalidOperationException("The module catalog XAML must have a ModuleCatalog root element.");
            }

            var catalog = new ModuleCatalog();
            foreach (var element in root.Elements())
            {
                if (element.Name.LocalName == "ModuleInfo")
                {
                    catalog.AddModule(ReadModule(element, null));
                }
                else if (element.Name.LocalName == "ModuleInfoGroup")
                {
                    foreach (var moduleElement in element.Elements().Where(e => e.Name.LocalName == "ModuleInfo"))
                    {
                        catalog.AddModule(ReadModule(moduleElement, element));
                    }
                }
            }

            return catalog;
        }

        private static ModuleInfo ReadModule(XElement element, XElement group)
        {
            var module = new ModuleInfo(Attribute(element, "ModuleName"), Attribute(element, "ModuleType"))
            {
                Ref = Attribute(element, "Ref") ?? (group == null ? null : Attribute(group, "Ref"))
            };

            var mode = Attribute(element, "InitializationMode") ?? (group == null ? null : Attribute(group, "InitializationMode"));
            if (mode != null)
            {
                module.InitializationMode = (InitializationMode)Enum.Parse(typeof(InitializationMode), mode);
            }

            foreach (var dependsOn in element.Elements().Where(e => e.Name.LocalName == "ModuleInfo.DependsOn"))
            {
                foreach (var name in dependsOn.Elements())
                {
                    module.DependsOn.Add(name.Value.Trim());
                }
            }

            if (string.IsNullOrEmpty(module.ModuleName))
            {
                throw new InvalidOperationException("A ModuleInfo in the module catalog XAML has no ModuleName.");
            }

            return module;
        }

        private static string Attribute(XElement element, string name)
        {
            var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            return attribute == null ? null : attribute.Value;
        }
    }
}
