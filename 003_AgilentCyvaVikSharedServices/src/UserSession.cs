/*
 * Holds the current login's ticket together with its connection. The user id and expiry come from
 * the ticket, while name, full name and domain are read live from the inner connection's current
 * user on each access.
 */
using System;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.Security;

namespace Agilent.CyvaVik.SharedServices
{
	public sealed class UserSession  
	{
	    /// <remarks>
		/// Allow implicit access for internal and Connection
		/// this ensures other third-party classes can't create their own UserSession instances
		/// </remarks>
        internal UserSession(Connection connection,UserTicket ticket)
        {
            _connection = connection;
            _ticket = ticket;
        }

        /// <summary>
        /// Taken from the ticket, unlike the name properties below, which read the connection's
        /// current user.
        /// </summary>
        public int UserId => _ticket.User.Id;

        public string UserName => _connection.InnerConnection.CurrentUser.Name;

        public string DomainAndName => _connection.InnerConnection.CurrentUser.DomainAndName;

        public string FullName => _connection.InnerConnection.CurrentUser.FullName;

        public string PrintableName => UserExtension.GetPrintableName(_connection.InnerConnection.CurrentUser);

        public string Domain => _connection.InnerConnection.CurrentUser.Domain;

        [Obsolete("Use Connection.GetTicketContainer() instead")]
        public string TicketValue => _connection.GetTicketContainer(true).ToString();

        public string BareOlssTicketValue => _ticket.ToString();

        [Obsolete("Use Connection.GetTicketContainer() instead")]
        public string ExtendedToken => _ticket.ExtendedToken;

        /// <summary>
        /// Both sides are in UTC; the session counts as expired only once the expiration time is
        /// strictly in the past.
        /// </summary>
        public bool IsExpired => _ticket.UtcExpirationTime < DateTime.UtcNow;

        public DateTime UtcExpirationTime => _ticket.UtcExpirationTime;

        private readonly Connection _connection;
        private readonly UserTicket _ticket;
     }
}
