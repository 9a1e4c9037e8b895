/*
 * Stand-in for the logging contract of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite.Logging: the facade the bootstrapper logs through
 * (the shell's LogAdapter implements it), its categories and priorities, and the default logger
 * that writes to System.Diagnostics.Trace when a bootstrapper supplies none.
 */
using System.Diagnostics;

namespace Microsoft.Practices.Composite.Logging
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

    internal class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            Trace.WriteLine(string.Format("{0} ({1}): {2}", category, priority, message));
        }
    }
}
