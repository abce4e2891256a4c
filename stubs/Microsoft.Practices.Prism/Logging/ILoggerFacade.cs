// Stand-in for Prism 4's logging facade: ILoggerFacade with its Category and Priority.
namespace Microsoft.Practices.Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    /// <summary>
    /// The bootstrapper's logger when the application brings none: writes to System.Diagnostics.Trace.
    /// </summary>
    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}. Priority: {2}. Timestamp: {3:u}.", category, message, priority, System.DateTime.Now));
        }
    }
}
