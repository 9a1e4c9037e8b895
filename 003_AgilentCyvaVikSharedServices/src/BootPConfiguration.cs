using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// BootP configuration
    /// </summary>
    public class BootPConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BootPConfiguration"/> class.
        /// </summary>
        public BootPConfiguration() : this( new CyvaVik.EntityServices.Controllers.BootPConfiguration() )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BootPConfiguration"/> class.
        /// </summary>
        /// <param name="innerData">The inner data.</param>
        public BootPConfiguration(CyvaVik.EntityServices.Controllers.BootPConfiguration innerData)
        {
            _innerData = innerData;
        }

        private CyvaVik.EntityServices.Controllers.BootPConfiguration _innerData;

        /// <summary>
        /// Gets or sets the Media Access Control address.
        /// </summary>
        /// <value>
        /// The Media Access Control address.
        /// </value>
        public string MacAddress
        {
            get { return _innerData.MacAddress; }
            set { _innerData.MacAddress = value; }
        }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        public IPAddress IpAddress
        {
            get { return IPAddress.Parse(_innerData.IpAddress); }
            set { _innerData.IpAddress = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get { return _innerData.Description; }
            set { _innerData.Description = value; }
        }

        /// <summary>
        /// Gets or sets the subnetmask.
        /// </summary>
        /// <value>
        /// The subnetmask.
        /// </value>
        public IPAddress Subnetmask
        {
            get { return IPAddress.Parse(_innerData.Subnetmask); }
            set { _innerData.Subnetmask = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the gateway.
        /// </summary>
        /// <value>
        /// The gateway.
        /// </value>
        public IPAddress Gateway
        {
            get { return IPAddress.Parse(_innerData.Gateway); }
            set { _innerData.Gateway = value.ToString(); }
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return MacAddress == ((BootPConfiguration)obj).MacAddress;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return MacAddress == null ? 0 : MacAddress.GetHashCode();
        }

        /// <summary>
        /// Determines whether [is MAC address valid] [the specified mac address].
        /// </summary>
        /// <param name="macAddress">The mac address.</param>
        /// <returns>
        /// true if [is MAC address valid] [the specified mac address]; otherwise, false.
        /// </returns>
        public static bool IsMacAddressValid(string macAddress)
        {
            if ( string.IsNullOrEmpty(macAddress)) return false;
            var regex = new Regex("^[0-9a-fA-F][0-9a-fA-F](-|:)([0-9a-fA-F][0-9a-fA-F]\\1){4}([0-9a-fA-F][0-9a-fA-F])\\z", RegexOptions.IgnoreCase);
            var match = regex.Match(macAddress);
            var m = match.Groups[0].Value;
            return m.Length == 17;
        }
    }
}
