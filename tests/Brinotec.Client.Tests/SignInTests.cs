using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Brinotec.Security.ViewModels;
using Brinotec.Testing;
using HttpContrib.Http;
using Microsoft.Practices.Prism.Modularity;
using Xunit;
using ModuleExportAttribute = Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// After sign-in the login view model reads GET /ModuleCatalog with Prism's CreateFromXaml, shows one progress bar a
    /// module and loads each module by the type the catalog names.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void SignInGivesACatalogOfTheClientModules()
        {
            using (var host = new HostClient())
            {
                Assert.True(long.Parse(host.Login("BRINO1234", "BRINOTEC#1").Id) > 0);
                // Read as DataQueryService.GetModuleCatalog reads it (HttpContrib's ReadAsObject of a text/xml answer).
                var answer = new StringContent(host.GetText("ModuleCatalog/xml?div=" + host.Division), Encoding.UTF8, "text/xml");
                var catalog = new HttpResponseMessage { Content = answer }.ReadAsObject<XElement, XElement>();

                ModuleCatalog modules;
                using (var stream = new MemoryStream())
                {
                    using (var writer = XmlWriter.Create(stream))
                    {
                        catalog.WriteTo(writer);
                    }

                    stream.Seek(0, SeekOrigin.Begin);
                    modules = ModuleCatalog.CreateFromXaml(stream);
                }

                foreach (var name in new[] { "PatientWorkspaceModule", "ReportsModule", "ConfigurationWorkspaceModule" })
                {
                    var module = modules.Modules.Single(m => m.ModuleName == name);
                    var type = Type.GetType(module.ModuleType, true);
                    Assert.True(typeof(IModule).IsAssignableFrom(type));
                    Assert.Equal(name, ((ModuleExportAttribute)type.GetCustomAttributes(typeof(ModuleExportAttribute), false).Single()).ModuleName);
                    Assert.Equal(type.Assembly.GetName().Name + ".xap", module.Ref);
                    Assert.Equal(InitializationMode.OnDemand, module.InitializationMode);
                }

                Assert.Equal(" Patient Workspace ", new ModuleDownloadProgress(modules.Modules.Single(m => m.ModuleName == "PatientWorkspaceModule")).DisplayName);
            }
        }

        [Fact]
        public void ModuleProgressNamesAndPercentages()
        {
            var adt = new ModuleDownloadProgress(new ModuleInfo { ModuleName = "AdtModule" });
            Assert.Equal(" ADT ", adt.DisplayName);
            Assert.Equal(0, adt.DownloadPercentage);
            adt.TotalBytesReceived = 2048;
            adt.BytesReceived = 2047;
            Assert.Equal(99, adt.DownloadPercentage);
            adt.BytesReceived = 4096;
            Assert.Equal(100, adt.DownloadPercentage);
        }
    }
}
