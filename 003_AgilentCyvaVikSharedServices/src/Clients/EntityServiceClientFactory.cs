/*
 * Returns a channel holder for the entity service, built by a TokenSecurityClientFactory from the
 * caller's ticket and the URI formed by resolving "Entity" against connectionUri, so the
 * connection URI needs a trailing slash to keep its last path segment.
 */
using System;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.EntityServices;

namespace Agilent.CyvaVik.SharedServices.Clients
{
    /// <summary>
    /// Provides WCF client for Entity service 
    /// </summary>
    public static class EntityServiceClientFactory
    {
        private const string ServiceName = "Entity";

        public static ChannelHolder<IEntityService> GetClient(Ticket ticket, Uri connectionUri)            
        {
            var serviceUri = new Uri(connectionUri, ServiceName);
            ClientFactory<IEntityService> factory = new TokenSecurityClientFactory<IEntityService>(serviceUri, false, ticket);
            return factory.GetClient();
        }
    }
}
