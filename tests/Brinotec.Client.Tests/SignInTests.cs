using System;
using System.IO;
using System.Linq;
using System.Xml;
using Brinotec.Security.ViewModels;
using Microsoft.Practices.Prism.Modularity;
using Xunit;
using ModuleExportAttribute = Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// After sign-in the login view model reads GET /ModuleCatalog with Prism's CreateFromXaml, shows one progress bar a
    /// module and loads each module by the type the catalog names.
    /// </summary>
    [Collection("Client services")]
    public class SignInTests
    {
        private readonly SignedInClient client;

        public SignInTests(SignedInClient client)
        {
            this.client = client;
        }

        [Fact]
        public void SignInGivesACatalogOfTheClientModules()
        {
            // DataQueryService.GetModuleCatalog: GET ModuleCatalog as text/xml, read by HttpContrib's ReadAsObject.
            var catalog = SignedInClient.Wait(client.DataQueryService.GetModuleCatalog()).Single();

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

            // The seeded user has every role: all seven client modules, each found beside the start.
            Assert.Equal(7, modules.Modules.Count());
            foreach (var module in modules.Modules)
            {
                var type = Type.GetType(module.ModuleType, true);
                Assert.True(typeof(IModule).IsAssignableFrom(type));
                Assert.Equal(module.ModuleName, ((ModuleExportAttribute)type.GetCustomAttributes(typeof(ModuleExportAttribute), false).Single()).ModuleName);
                Assert.Equal(type.Assembly.GetName().Name + ".xap", module.Ref);
                Assert.Equal(InitializationMode.OnDemand, module.InitializationMode);
            }

            Assert.Equal(" Patient Workspace ", new ModuleDownloadProgress(modules.Modules.Single(m => m.ModuleName == "PatientWorkspaceModule")).DisplayName);
        }
    }
}
