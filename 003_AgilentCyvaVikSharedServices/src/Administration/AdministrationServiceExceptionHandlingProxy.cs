/*
 * Opens a channel to the administration service of a connection's server for a single call. It
 * also turns communication, authorization and authentication failures into the library's own
 * ConnectionFailureException, UserPermissionsException and UserAuthenticationException.
 * ConfigurationManager and UserSecuritySettingsManager reach the service only through Call.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using Agilent.CyvaVik.Administration;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Properties;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// One call's channel to the administration service of a connection's server, as the
    /// connection's user (or technical session).
    /// </summary>
    internal class AdministrationServiceExceptionHandlingProxy : ChannelProxyWithLogging<IAdministrationService>
    {
        private const string ServiceName = "Administration";
        /// <summary>
        /// Handed to the base as the encryption flag, so every administration channel is made with
        /// it set.
        /// </summary>
        private const bool isEncrypted = true;

        /// <summary>
        /// The resolved URI ends in '/', so the service name is appended to its path instead of
        /// replacing the last segment. The cast lets ?? join the two different ticket types: the
        /// user ticket if there is one, otherwise the technical one.
        /// </summary>
        public AdministrationServiceExceptionHandlingProxy(Connection connection)
            : base(new Uri(connection.ResolvedConnectionUri, ServiceName), isEncrypted,
                   (Ticket)connection.InnerConnection.UserTicket ?? connection.InnerConnection.TechnicalTicket)
        { }

        protected override IMethodReturnMessage InvokeMethod(IMethodCallMessage callMsg)
        {
            try
            {
                return base.InvokeMethod(callMsg);
            }
            catch (CommunicationException ex)
            {
                // Only these three exception types are translated; any other exception reaches the
                // caller unchanged.
                throw new ConnectionFailureException(ex);
            }
            catch (Agilent.CyvaVik.Security.AuthorizationException ex)
            {
                throw new UserPermissionsException(ex);
            }
            catch (Agilent.CyvaVik.Security.AuthenticationException ex)
            {
                throw new UserAuthenticationException(Errors.NotAuthenticated, ex);
            }
        }

        /// <summary>
        /// Makes one call through a channel of its own, closed after the call.
        /// </summary>
        public static T Call<T>(Connection connection, Func<IAdministrationService, T> call)
        {
            // The channel is disposed when Call returns, so the delegate must finish all its work
            // on the service before returning.
            using (var proxy = new AdministrationServiceExceptionHandlingProxy(connection))
            {
                return call(proxy.GetTransparentProxy());
            }
        }
    }
}
