/*
 * Gives notification service calls this library's exception types: the proxy addresses
 * "Notification" resolved against the connection URI, ChannelProxyWithLogging makes and logs each
 * call, and communication, maintenance and licence failures are rethrown as SharedServices
 * exceptions with the original as the inner exception.
 */
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Security.Data;
using System;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;

namespace Agilent.CyvaVik.SharedServices
{
    internal class NotificationServiceExceptionHandlingProxy : ChannelProxyWithLogging<INotificationService>
    {
        private const bool isEncrypted = false;
        private const string ServiceName = "Notification";

        public NotificationServiceExceptionHandlingProxy(Uri connectionUri)
            : base(new Uri(connectionUri, ServiceName), isEncrypted)
        {
        }

        /// <summary>
        /// Both overloads pass the false isEncrypted constant; only this one forwards a ticket.
        /// </summary>
        public NotificationServiceExceptionHandlingProxy(Uri connectionUri, Ticket ticket)
            : base(new Uri(connectionUri, ServiceName), isEncrypted, ticket)
        {
        }
        protected override IMethodReturnMessage InvokeMethod(IMethodCallMessage callMsg)
        {
            try
            {
                return base.InvokeMethod(callMsg);
            }
            catch (CommunicationException e)
            {
                throw new ConnectionFailureException(e);
            }
            catch (Exceptions.ServerIsUnderMaintenanceException e)
            {
                throw new ServerIsUnderMaintenanceException(e);
            }
            catch (Exceptions.NotEnoughLicensesException e)
            {
                throw new NotEnoughLicensesException(e);
            }
            catch
            {
                // The bare catch rethrows every other exception unchanged with its stack trace, so
                // it behaves as if the clause were absent.
                throw;
            }
        }
    }
}
