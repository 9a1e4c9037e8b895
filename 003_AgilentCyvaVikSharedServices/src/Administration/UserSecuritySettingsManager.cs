/*
 * Reads and writes the server's user security policy. Each read or write opens its own
 * administration channel, which is closed after the call.
 */
using System;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// Reads and writes the user security policy of the server that a connection is open to.
    /// </summary>
    public class UserSecuritySettingsManager
    {
        private readonly Connection _connection;

        public UserSecuritySettingsManager(Connection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _connection = connection;
        }

        public SecurityPolicy GetUserSecurityPolicy()
        {
            return SecurityPolicy.FromData(AdministrationServiceExceptionHandlingProxy.Call(_connection, s => s.GetUserSecurityPolicy()));
        }

        public void SetUserSecurityPolicy(SecurityPolicy policy)
        {
            // Checked before any channel is opened, so a null policy never reaches the server.
            if (policy == null)
            {
                throw new ArgumentNullException("policy");
            }
            // Returns true only because Call needs a delegate with a result; the value is
            // discarded.
            AdministrationServiceExceptionHandlingProxy.Call(_connection, s => { s.SetUserSecurityPolicy(policy.ToData()); return true; });
        }
    }
}
