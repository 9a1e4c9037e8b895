/*
 * Holds the desktop client's one server connection: the shell's connection controller puts it
 * here after signing in (and again after a new sign-in), every view model takes it from here.
 */
using System;
using Agilent.CyvaVik.SharedServices;

namespace Agilent.CyvaVik.UI
{
    public static class ConnectionPool
    {
        static Connection _connection;

        public static Connection GetConnection()
        {
            var connection = _connection;
            if (connection == null)
                throw new InvalidOperationException("The application is not connected to a server.");
            return connection;
        }

        public static void SetConnection(Connection connection)
        {
            _connection = connection;
        }

        /// <summary>Closes and forgets the connection.</summary>
        public static void Release()
        {
            var connection = _connection;
            _connection = null;
            if (connection != null)
                connection.Dispose();
        }
    }
}
