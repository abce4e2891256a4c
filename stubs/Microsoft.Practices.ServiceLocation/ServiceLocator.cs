// Stand-in for Microsoft.Practices.ServiceLocation (Common Service Locator 1.x): the static locator and its interface.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Resolves instances from the application's container.
    /// </summary>
    public interface IServiceLocator
    {
        object GetInstance(Type serviceType, string key);

        TService GetInstance<TService>();

        TService GetInstance<TService>(string key);
    }

    /// <summary>
    /// Hands out the current locator.
    /// </summary>
    public delegate IServiceLocator ServiceLocatorProvider();

    /// <summary>
    /// Holds the provider set by the bootstrapper; Current asks it each time.
    /// </summary>
    public static class ServiceLocator
    {
        private static ServiceLocatorProvider currentProvider;

        public static IServiceLocator Current
        {
            get
            {
                if (currentProvider == null)
                {
                    throw new InvalidOperationException("ServiceLocationProvider must be set.");
                }

                return currentProvider();
            }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            currentProvider = newProvider;
        }
    }

    /// <summary>
    /// Thrown when a locator cannot resolve the requested instance.
    /// </summary>
    public class ActivationException : Exception
    {
        public ActivationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
