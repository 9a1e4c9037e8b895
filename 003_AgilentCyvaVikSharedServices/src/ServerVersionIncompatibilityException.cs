using System;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Exception class that is thrown when a server's version is incompatible with the Ad Api version.
    /// </summary>
    [Serializable]
    public class ServerVersionIncompatibilityException : ConnectionFailureException
    {
        public ServerVersionIncompatibilityException(string message) : base(message)
        {

        }
        public ServerVersionIncompatibilityException(string serverVersion, string apiVersion)
            : base(String.Format(Properties.Errors.ServerVersionIncompatibility, serverVersion, apiVersion))
        {

        }
    }
}
