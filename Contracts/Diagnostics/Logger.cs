using System.Diagnostics;

namespace Agilent.CyvaVik.Diagnostics
{
    /// <summary>
    /// Writes log messages of one category through System.Diagnostics.Trace, so the listeners of
    /// the host's configuration receive them.
    /// </summary>
    public class Logger
    {
        private readonly string _category;

        public Logger(string category)
        {
            _category = category;
        }

        public void Error(object value)
        {
            Trace.TraceError("{0}: {1}", _category, value);
        }

        public void Verbose(string format, params object[] args)
        {
            Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args), _category);
        }
    }
}
