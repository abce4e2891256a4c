/*
 * Routes Prism framework log calls to an NLog logger named "Prism", mapping each Prism category to
 * the NLog level of the same name; the priority argument is ignored.
 */
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.Logging;

using NLog;

namespace Brinotec.Client.Infrastructure.Services
{
	using ILogger = NLog.Logger;

    [Export(typeof(ILoggerFacade))]
	public class LoggerFacade : ILoggerFacade
	{
		private readonly ILogger log;

		public LoggerFacade()
		{
			this.log = LogManager.GetLogger("Prism");
		}

		public void Log(string message, Category category, Priority priority)
		{
			switch (category)
			{
				case Category.Debug:
					this.log.Debug(message);
					break;
				case Category.Exception:
					this.log.Error(message);
					break;
				case Category.Info:
					this.log.Info(message);
					break;
				case Category.Warn:
					this.log.Warn(message);
					break;
				// Any category other than the four handled above is logged at Debug.
				default:
					this.log.Debug(message);
					break;
			}
		}
	}
}
