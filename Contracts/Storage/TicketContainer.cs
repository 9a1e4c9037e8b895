using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Named tickets (the server's own and those of external storages) carried as one string.
    /// </summary>
    public class TicketContainer
    {
        private const string RootName = "TicketContainer";
        private const string TicketName = "Ticket";
        private const string KeyName = "Key";

        private readonly Dictionary<string, string> _tickets = new Dictionary<string, string>();

        public TicketContainer()
        {
        }

        /// <summary>
        /// Reads a container from the string that <see cref="ToString"/> writes.
        /// </summary>
        public TicketContainer(string container)
        {
            foreach (XElement ticket in XElement.Parse(container).Elements(TicketName))
            {
                _tickets[(string)ticket.Attribute(KeyName)] = ticket.Value;
            }
        }

        /// <summary>
        /// Tells a container string from a single bare ticket.
        /// </summary>
        public static bool IsItContainer(string value)
        {
            if (string.IsNullOrEmpty(value) || !value.TrimStart().StartsWith("<" + RootName))
            {
                return false;
            }
            try
            {
                return XElement.Parse(value).Name == RootName;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the ticket stored under the key, or null.
        /// </summary>
        public string Get(string key)
        {
            string ticket;
            return _tickets.TryGetValue(key, out ticket) ? ticket : null;
        }

        public void Set(string key, string ticket)
        {
            _tickets[key] = ticket;
        }

        /// <summary>
        /// Copies all tickets of another container into this one, replacing those with the same key.
        /// </summary>
        public void AddAllTickets(TicketContainer other)
        {
            foreach (var pair in other._tickets)
            {
                _tickets[pair.Key] = pair.Value;
            }
        }

        public TicketContainer Clone()
        {
            var clone = new TicketContainer();
            clone.AddAllTickets(this);
            return clone;
        }

        public override string ToString()
        {
            return new XElement(RootName,
                _tickets.Select(pair => new XElement(TicketName, new XAttribute(KeyName, pair.Key), pair.Value ?? string.Empty)))
                .ToString(SaveOptions.DisableFormatting);
        }
    }
}
