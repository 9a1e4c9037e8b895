using System;
using System.Linq;
using System.Net;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents one of the possible ways of finding the server over the network.
    /// This includes the network host name and IP address (IPv4 or IPv6).
    /// </summary>
    public sealed class NetworkLocation
    {
        private readonly bool _identifiedByIP;
        private readonly IPAddress _ipAddress;
        private readonly string _machineName;
        private IPHostEntry _cachedHostEntry;
        private IPHostEntry _cachedLocalHostEntry;

        /// <summary>
        /// Gets or sets the protocol port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkLocation"/> class.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        public NetworkLocation(string machineName)
        {
            if (string.IsNullOrEmpty(machineName))
            {
                throw new ArgumentNullException("machineName");
            }
            _identifiedByIP = false;
            _machineName = machineName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkLocation"/> class.
        /// </summary>
        /// <param name="ipAddress">The IP address.</param>
        public NetworkLocation(IPAddress ipAddress)
        {
            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress");
            }
            _identifiedByIP = true;
            _ipAddress = ipAddress;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkLocation"/> class.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="ipAddress">The IP address.</param>
        public NetworkLocation(string machineName, IPAddress ipAddress)
        {
            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress");
            }
            _identifiedByIP = true;
            _ipAddress = ipAddress;
            _machineName = machineName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkLocation"/> class.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="ipString">The IP string.</param>
        internal NetworkLocation(string machineName, string ipString)
        {
            _identifiedByIP = !string.IsNullOrEmpty(ipString) && IPAddress.TryParse(ipString, out _ipAddress);
            _machineName = machineName;
        }

        /// <summary>
        /// Gets the host entry (DNS information) calculated from the machine name or the IP address(es).
        /// </summary>
        /// <value>The host entry.</value>
        private IPHostEntry HostEntry
        {
            get
            {
                if (_cachedHostEntry == null)
                {
                    _cachedHostEntry = _identifiedByIP ? Dns.GetHostEntry(_ipAddress) : Dns.GetHostEntry(_machineName);
                }
                return _cachedHostEntry;
            }
        }

        /// <summary>
        /// Gets the local host entry (DNS information).
        /// </summary>
        /// <value>The local host entry.</value>
        private IPHostEntry LocalHostEntry
        {
            get
            {
                if (_cachedLocalHostEntry == null)
                {
                    _cachedLocalHostEntry = Dns.GetHostEntry(Dns.GetHostName());
                }
                return _cachedLocalHostEntry;
            }
        }

        /// <summary>
        /// Gets the machine name.
        /// </summary>
        /// <value>The name of the machine.</value>
        public string MachineName
        {
            get
            {
                if (_identifiedByIP)
                {
                    return HostEntry.HostName;
                }
                return _machineName;
            }
        }

        /// <summary>
        /// Returns a friendly string representation of a network location
        /// as either the machine name or IP address.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            if (_identifiedByIP)
            {
                return _ipAddress.ToString();
            }
            return _machineName;
        }

        /// <summary>
        /// Gets a value indicating whether the network location is local.
        /// If any one of the addresses associated with the DNS name is local
        /// then this will return <c>true</c>
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is local; otherwise, <c>false</c>
        /// </value>
        public bool IsLocal
        {
            get
            {
                IPAddress[] addresses = HostEntry.AddressList;
                foreach (IPAddress address in addresses)
                {

                    if (IsLocalAddress(address))
                    {
                        return true;
                    }
                }
                // None of the addresses were local.
                return false;
            }
        }

        /// <summary>
        /// Determines whether a particular address is a local address
        /// by looking through the <see cref="LocalHostEntry">LocalHostEntry </see>.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        ///   <c>true</c> if [is local address] [the specified address]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsLocalAddress(IPAddress address)
        {
            return IPAddress.IsLoopback(address) || LocalHostEntry.AddressList.Contains(address);
        }

        /// <summary>
        /// Gets the IP address list.
        /// </summary>
        /// <value>The IP address list.</value>
        public System.Collections.Generic.IEnumerable<IPAddress> IPAddressList
        {
            get { return HostEntry.AddressList; }
        }

        /// <summary>
        /// Gets the IP string.
        /// </summary>
        /// <value>The IP string.</value>
        internal string IPString
        {
            get
            {
                if (!_identifiedByIP)
                    return null;

                return _ipAddress.ToString();
            }
        }
    }
}
