/*
 * Read-only wrapper over a DataObjectTicket that exposes the object id and name, the ticket text
 * and its expiry.
 */
using System;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices {
    public sealed class TechnicalSession {
        private readonly DataObjectTicket _ticket;

        internal TechnicalSession(DataObjectTicket ticket) {
            _ticket = ticket;
        }

        public int ObjectId { get { return _ticket.DataObjectId; } }

        public string ObjectName { get { return _ticket.DataObjectName; } }

        public DataObjectTicket Ticket { get { return _ticket; } }

        public string TicketValue { get { return _ticket.ToString(); } }

        /// <summary>
        /// Recomputed on each read against the current UTC time; the ticket counts as expired only
        /// once that time is strictly past UtcExpirationTime.
        /// </summary>
        public bool IsExpired { get { return _ticket.UtcExpirationTime < DateTime.UtcNow; } }

        public DateTime UtcExpirationTime { get { return _ticket.UtcExpirationTime; } }
    }
}
