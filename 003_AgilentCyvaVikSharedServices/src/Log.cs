/*
 * The client library's own log: connections made and released, version checks against the
 * server and the exceptions that the server calls throw. It writes through Diagnostics.Logger.
 */
using System;
using Agilent.CyvaVik.Diagnostics;

namespace Agilent.CyvaVik.SharedServices
{
    internal static class Log
    {
        private static readonly Logger Logger = new Logger("SharedServices");

        public static void ConnectionCreated(Connection connection)
        {
            Logger.Verbose("Connection {0} to {1} created", connection.GetHashCode(), connection.ConnectionString);
        }

        /// <summary>
        /// Called after Close, when the connection string can no longer be read.
        /// </summary>
        public static void ConnectionDisposed(Connection connection)
        {
            Logger.Verbose("Connection {0} disposed", connection.GetHashCode());
        }

        public static void ServerVersionIncompatibility(string serverVersion, string clientVersion)
        {
            Logger.Error(string.Format("Server version {0} is incompatible with client version {1}", serverVersion, clientVersion));
        }

        public static void ServerVersionMissmatched(string serverVersion, string clientVersion)
        {
            Logger.Verbose("Server version {0} differs from client version {1}", serverVersion, clientVersion);
        }

        public static void ReportServerException(Exception e)
        {
            Logger.Verbose("Server call failed: {0}", e);
        }
    }
}
