using System.Reflection;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Infrastructure.Constants;
using Microsoft.Practices.ServiceLocation;

namespace Brinotec.Client.Infrastructure.Resources
{
    /// <summary>
    /// The application's texts as a XAML resource, e.g.
    /// {Binding Version, Source={StaticResource Resources}} in the About box.
    /// </summary>
    public class ResourceWrapper
    {
        public string Version
        {
            get { return ApplicationVersion.version; }
        }

        /// <summary>
        /// The copyright notice of this assembly; null when none is set.
        /// </summary>
        public string Copyright
        {
            get
            {
                var attribute = typeof(ResourceWrapper).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
                return attribute != null ? attribute.Copyright : null;
            }
        }

        /// <summary>
        /// The shared application context from the container, for the signed-in user.
        /// </summary>
        public ApplicationContext AppContext
        {
            get { return ServiceLocator.Current.GetInstance<ApplicationContext>(); }
        }
    }
}
