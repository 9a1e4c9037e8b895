/*
 * Exposes one shared Logger under the key "api"; Error forwards to it, and Initialize has an empty
 * body.
 */
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.Storage
{
	internal static class ClientLogger
	{
		private const string LoggerKey = "api";

		internal static void Initialize()
		{
		}

	    private static Logger _logger = new Logger(LoggerKey);

		internal static Logger Instance
		{
			get { return _logger; }
		}

		internal static void Error(object value)
		{
			Instance.Error(value);
		}
	}
}
