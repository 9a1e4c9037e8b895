/*
 * Gives activity-log service calls this library's exception types. The proxy addresses the service
 * at "ActivityLog" resolved against the connection URI and lets ChannelProxyWithLogging make and
 * log each call. It then turns WCF communication failures into ConnectionFailureException, and the
 * server's maintenance and licence exceptions into their SharedServices counterparts, keeping the
 * original as the inner exception; any other exception passes through unchanged.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using Agilent.CyvaVik.ActivityLog;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
    internal class ActivityLogServiceExceptionHandlingProxy : ChannelProxyWithLogging<IActivityLogService>
    {
        private const bool isEncrypted = false;
        private const string ServiceName = "ActivityLog";

        public ActivityLogServiceExceptionHandlingProxy(Uri connectionUri)
            : base(new Uri(connectionUri, ServiceName), isEncrypted)
        {
        }

        /// <summary>
        /// The ticket overload hands the ticket to the base proxy; the overload above builds the
        /// channel without one.
        /// </summary>
        public ActivityLogServiceExceptionHandlingProxy(Uri connectionUri, Ticket ticket)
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
        }
    }
}
