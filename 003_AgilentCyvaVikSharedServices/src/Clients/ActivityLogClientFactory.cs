/*
 * Opens a token-secured channel to the activity-log service at "ActivityLog" resolved against the
 * connection URI: a base path ending in "/app/" gives "/app/ActivityLog", but "/app" without the
 * slash gives "/ActivityLog".
 */
using System;
using Agilent.CyvaVik.ActivityLog;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Communication;

namespace Agilent.CyvaVik.SharedServices.Clients
{
    public class ActivityLogClientFactory
    {
        private const string ServiceName = "ActivityLog";

        public static ChannelHolder<IActivityLogService> GetClient(Ticket ticket, Uri connectionUri)
        {
            var serviceUri = new Uri(connectionUri, ServiceName);
            ClientFactory<IActivityLogService> factory = new TokenSecurityClientFactory<IActivityLogService>(serviceUri, false, ticket);
            return factory.GetClient();
        }
    }
}
