/*
 * A channel proxy for the security service. Its endpoint is the "Security" path resolved against
 * the connection URI, the encryption flag is set, and a ticket can optionally be supplied. Every
 * proxied call passes through InvokeMethod, which lets the base class perform the call.
 * Communication and security-service exceptions are then turned into this library's exception
 * types, with the original kept as the inner exception. Any other exception is rethrown unchanged.
 */
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.SharedServices.Exceptions;
using Agilent.CyvaVik.SharedServices.Properties;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.SharedServices
{
    internal class SecurityServiceExceptionHandlingProxy : ChannelProxyWithLogging<ISecurityService>
    {
        private const string ServiceName = "Security";
        private const bool isEncrypted = true;

        /// <summary>
        /// System.Uri resolves ServiceName relative to the base URI. If the base path ends in a
        /// slash, "Security" is appended; without the slash, the last path segment is replaced.
        /// </summary>
        public SecurityServiceExceptionHandlingProxy(System.Uri connectionUri)
            : base(new System.Uri(connectionUri, ServiceName), isEncrypted)
        { }

        public SecurityServiceExceptionHandlingProxy(System.Uri connectionUri, Agilent.CyvaVik.Security.Data.Ticket ticket)
            : base(new System.Uri(connectionUri, ServiceName), isEncrypted, ticket)
        { }

        /// <summary>
        /// Catch clauses are tried in order, and C# rejects a catch placed after one for its base
        /// type. A new mapping must therefore go above any broader type it derives from.
        /// </summary>
        protected override IMethodReturnMessage InvokeMethod(IMethodCallMessage callMsg)
        {
            try
            {
                return base.InvokeMethod(callMsg);
            }
            catch (CommunicationException ex)
            {
                // Any WCF communication failure is reported to callers as a connection failure,
                // not as a service error.
                throw new ConnectionFailureException(ex);
            }
            catch (Agilent.CyvaVik.Security.UserIsDisabledException ex)
            {
                // The disabled and temporarily blocked cases get localized messages from Errors,
                // so callers can show different text for each.
                throw new AccountIsDisabledException(Errors.UserDisabled, ex);
            }
            catch (Agilent.CyvaVik.Security.UserIsTemporarilyBlockedException ex)
            {
                throw new Security.AccountIsTemporarilyBlockedException(Errors.UserIsTemporarilyBlocked, ex);
            }
            catch (Agilent.CyvaVik.Security.AuthorizationException ex)
            {
                throw new Agilent.CyvaVik.SharedServices.UserPermissionsException(ex);
            }
            catch (Agilent.CyvaVik.Security.AuthenticationException ex)
            {
                // An authentication failure becomes UserAuthenticationException with the
                // NotAuthenticated message. An authorization failure, handled just above, becomes
                // a permissions exception instead.
                throw new UserAuthenticationException(Errors.NotAuthenticated, ex);
            }
            catch (Agilent.CyvaVik.Exceptions.ServerIsUnderMaintenanceException ex)
            {
                throw new Agilent.CyvaVik.SharedServices.ServerIsUnderMaintenanceException(ex);
            }
            catch (Agilent.CyvaVik.Exceptions.NotEnoughLicensesException ex)
            {
                throw new NotEnoughLicensesException(ex);
            }
            catch (Agilent.CyvaVik.Security.InvalidSecurityOperationException ex)
            {
                throw new InvalidSecurityOperationException(ex);
            }
            catch (Agilent.CyvaVik.Security.PasswordIsTooShortException ex)
            {
                throw new Agilent.CyvaVik.SharedServices.PasswordIsTooShortException(ex);
            }
            catch (Agilent.CyvaVik.Security.PasswordMustBeNewException ex)
            {
                throw new PasswordMustBeNewException(ex);
            }
            catch
            {
                // A bare throw keeps the original stack trace for exceptions that no clause above
                // translates.
                throw;
            }
        }
    }
}
