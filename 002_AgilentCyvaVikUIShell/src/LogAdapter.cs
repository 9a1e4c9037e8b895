/*
 * Routes Prism framework log messages to the application Logger by category: exceptions as errors,
 * info as info, warnings as warnings, and any other category, such as debug, as verbose; priority
 * is ignored.
 */
using Microsoft.Practices.Composite.Logging;

namespace Agilent.CyvaVik.UI.Shell
{
    class LogAdapter : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Exception:
                    Logger.Error(message);
                    break;
                case Category.Info:
                    Logger.Info(message);
                    break;
                case Category.Warn:
                    Logger.Warning(message);
                    break;
                default:
                    Logger.Verbose(message);
                    break;
            }
            
        }
    }
}
