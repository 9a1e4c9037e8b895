/*
 * Keeps the servers list and the server to connect to in the user's settings (UsersConfiguration,
 * keys "Servers" and "ConnectedServerId"). The local server, whose address the application's
 * configuration gives (LocalConnectionString), is always in the list; it is the server connected to
 * until the user chooses another. Changes are saved at once; a change of the server takes effect
 * at the next start.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Environment;
using Agilent.CyvaVik.UI.Infrastructure;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>
    /// Holds the list and the connected server for the life of one instance; the connected server
    /// is chosen once in the constructor, and later calls do not change it.
    /// </summary>
    public class ConnectionExtension : IConnectionExtension
    {
        const string ServersKey = "Servers";
        const string ConnectedServerKey = "ConnectedServerId";
        const string LocalId = "local";

        readonly List<UIServerAddress> _servers;
        readonly UIServerAddress _connectedServer;

        public ConnectionExtension()
        {
            var configuration = UsersConfiguration.Current;
            // The list read from the settings is kept and edited in place, and Save writes this
            // same list back under ServersKey.
            _servers = configuration.GetWithDefault(ServersKey, new List<UIServerAddress>());
            var local = _servers.FirstOrDefault(server => server.Id == LocalId);
            // A missing local entry is put first, named by its id; its Address is then overwritten
            // from the application's configuration on each construction, so a stored address for
            // it never takes effect.
            if (local == null)
                _servers.Insert(0, local = new UIServerAddress { Id = LocalId, Name = LocalId });
            local.Address = ConfigurationManager.AppSettings["LocalConnectionString"];
            var connectedId = configuration.GetWithDefault(ConnectedServerKey, LocalId);
            // An id that is no longer in the list, such as that of a removed server, falls back to
            // the local server.
            _connectedServer = _servers.FirstOrDefault(server => server.Id == connectedId) ?? local;
        }

        public string ConnectionString
        {
            get { return _connectedServer.Address; }
        }

        public string ModulesDirectory
        {
            get { return ConfigurationManager.AppSettings["ModulesDirectory"]; }
        }

        public bool IsLoginRequired
        {
            // new Uri throws when the address is null or not an absolute URI, for example when
            // LocalConnectionString is absent from the configuration.
            get { return Authentication.IsLoginRequired(new Uri(ConnectionString)); }
        }

        public bool IsSingleSignOnSupported
        {
            get { return Authentication.IsSingleSignOnPossible(new Uri(ConnectionString)); }
        }

        public bool IsLocalConnection
        {
            get { return _connectedServer.Id == LocalId; }
        }

        public string LocalConnectionId
        {
            get { return LocalId; }
        }

        public UIServerAddress ConnectedServer
        {
            get { return _connectedServer; }
        }

        public IEnumerable<UIServerAddress> GetAvailableServers()
        {
            // Returns a copy, so later AddServer or RemoveServer calls do not change what a caller
            // already holds.
            return _servers.ToArray();
        }

        public void AddServer(string name, string address, string description)
        {
            // A new Guid string as the id can never equal LocalId.
            _servers.Add(new UIServerAddress { Id = Guid.NewGuid().ToString(), Name = name, Address = address, Description = description });
            Save();
        }

        public void UpdateServer(string id, string name, string address, string description)
        {
            var server = Find(id);
            server.Name = name;
            server.Address = address;
            server.Description = description;
            Save();
        }

        public void RemoveServer(string id)
        {
            // Removing the local server lasts only until the next construction, which inserts it
            // again.
            _servers.Remove(Find(id));
            Save();
        }

        public void ChangeConnectionServer(string id)
        {
            // Find throws for an unknown id before the setting is written; ConnectionString keeps
            // the old server until the next instance.
            UsersConfiguration.Current.Set(ConnectedServerKey, Find(id).Id);
            Save();
        }

        public void SetFailoverMode()
        {
            // The local entry is always in the list, so Find does not throw here.
            ChangeConnectionServer(LocalId);
        }

        UIServerAddress Find(string id)
        {
            var server = _servers.FirstOrDefault(item => item.Id == id);
            if (server == null)
                throw new ArgumentException(string.Format("No server with the id {0} is in the list.", id), "id");
            return server;
        }

        void Save()
        {
            var configuration = UsersConfiguration.Current;
            configuration.Set(ServersKey, _servers);
            configuration.Save();
        }
    }
}
