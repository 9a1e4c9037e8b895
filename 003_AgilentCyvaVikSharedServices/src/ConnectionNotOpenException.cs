/*
 * Exception for an operation that needs an open connection; only this assembly can create it.
 */
using System.Security.Authentication;
using System.ServiceModel;

namespace Agilent.CyvaVik.SharedServices {
    public sealed class ConnectionNotOpenException : SharedServicesException {
        internal ConnectionNotOpenException() : base("Connection is not open") { }
    }
}
