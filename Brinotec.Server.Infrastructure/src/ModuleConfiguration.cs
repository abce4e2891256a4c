/*
 * Runs each injected module configuration in sequence, logging its assembly name, and passes
 * itself in so modules can bind interfaces to implementations. Kernel must be set before
 * ConfigureModule runs, because Register binds straight onto it.
 */
using System.Collections.Generic;
using Brinotec.Common;
using Ninject;

namespace Brinotec.Infrastructure
{
	public class ModuleConfiguration : IContainer
	{
		private readonly ILogger log;
        private readonly IEnumerable<IModuleConfiguration> moduleConfigurations;

		public IKernel Kernel { get; set; }

        public ModuleConfiguration(IEnumerable<IModuleConfiguration> moduleConfigurations, ILogger logger)
		{
			this.moduleConfigurations = moduleConfigurations;
			log = logger;
		}

		public void ConfigureModule()
		{
			foreach (var configuration in moduleConfigurations)
			{
				log.Info("Configuring Module: {0}", configuration.GetType().Assembly.GetName().Name);
				configuration.Configure(this);
			}
		}

		public void Register<T, TI>() where TI : T
		{
			Kernel.Bind<T>().To<TI>();
		}
	}
}
