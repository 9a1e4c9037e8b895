/*
 * The desktop client's log: every message goes to System.Diagnostics.Trace with its level, so the
 * listeners of the application's configuration receive it. Shutdown flushes and closes them.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Agilent.CyvaVik.UI
{
    public static class Logger
    {
        public static void Info(string format, params object[] args)
        {
            Write("Info", format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            Write("Warning", format, args);
        }

        public static void Verbose(string format, params object[] args)
        {
            Write("Verbose", format, args);
        }

        public static void Verbose(object value)
        {
            Write("Verbose", "{0}", value);
        }

        public static void Error(object value)
        {
            Write("Error", "{0}", value);
        }

        public static void Error(string message, Exception exception)
        {
            Write("Error", "{0}: {1}", message, exception);
        }

        /// <summary>Logs an exception and never throws, for handlers that must not fail.</summary>
        public static void LogExceptionSafe(Exception exception)
        {
            try
            {
                Error(exception);
            }
            catch
            {
            }
        }

        public static void Shutdown()
        {
            Trace.Flush();
            Trace.Close();
        }

        static void Write(string level, string format, params object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:u} {1}: {2}", DateTime.Now, level, text));
        }
    }
}
