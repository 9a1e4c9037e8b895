/*
 * Thrown by the client proxies when the server can't be reached or the channel fails (a WCF
 * CommunicationException underneath), and, through ServerVersionIncompatibilityException, when
 * the server's version doesn't fit.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ConnectionFailureException : SharedServicesException
    {
        public ConnectionFailureException(string message) : base(message)
        {
        }

        public ConnectionFailureException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
