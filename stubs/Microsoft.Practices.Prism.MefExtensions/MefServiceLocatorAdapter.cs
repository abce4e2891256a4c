// Stand-in for Prism 4's MefServiceLocatorAdapter: the service locator over the MEF container.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Resolves a type's default export, or the export with the given contract name. With object as the type any export of
    /// that name matches, which is how views exported as [Export("ViewName")] are created for navigation.
    /// </summary>
    public class MefServiceLocatorAdapter : IServiceLocator
    {
        private readonly CompositionContainer compositionContainer;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            this.compositionContainer = compositionContainer;
        }

        public object GetInstance(Type serviceType, string key)
        {
            var exports = this.compositionContainer.GetExports(serviceType, null, key).ToList();
            if (exports.Count != 1)
            {
                throw new ActivationException(
                    string.Format("{0} exports of {1}{2} were found where one was expected.", exports.Count, serviceType.Name, key == null ? string.Empty : " named " + key),
                    null);
            }

            try
            {
                return exports[0].Value;
            }
            catch (Exception ex)
            {
                throw new ActivationException(string.Format("The export of {0}{1} could not be created.", serviceType.Name, key == null ? string.Empty : " named " + key), ex);
            }
        }

        public TService GetInstance<TService>()
        {
            return (TService)this.GetInstance(typeof(TService), null);
        }

        public TService GetInstance<TService>(string key)
        {
            return (TService)this.GetInstance(typeof(TService), key);
        }
    }
}
