/*
 * The servers the desktop client can connect to and the one it connects to (kept in the user's
 * settings by the shell), with what the modules need to know of that connection.
 */
using System.Collections.Generic;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public interface IConnectionExtension
    {
        string ConnectionString { get; }

        /// <summary>The folder of the module assemblies; null or empty for the program's folder.</summary>
        string ModulesDirectory { get; }

        bool IsLoginRequired { get; }

        bool IsSingleSignOnSupported { get; }

        /// <summary>True when the client is connected to the local (failover) server.</summary>
        bool IsLocalConnection { get; }

        /// <summary>The id of the local server's entry, which the servers list always holds.</summary>
        string LocalConnectionId { get; }

        UIServerAddress ConnectedServer { get; }

        IEnumerable<UIServerAddress> GetAvailableServers();

        void AddServer(string name, string address, string description);

        void UpdateServer(string id, string name, string address, string description);

        void RemoveServer(string id);

        /// <summary>Makes the server with the id the one connected to at the next start.</summary>
        void ChangeConnectionServer(string id);

        /// <summary>Makes the local server the one connected to at the next start.</summary>
        void SetFailoverMode();
    }

    /// <summary>An entry of the servers list: its address is the server's connection string.</summary>
    public class UIServerAddress
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }
    }
}
