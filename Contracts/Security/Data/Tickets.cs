using System;
using System.IO;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Security.Data
{
    /// <summary>
    /// Proof of who calls, issued by the security service. <see cref="ToString"/> gives the ticket
    /// as one string and <see cref="DeserializeTicket"/> reads it back.
    /// </summary>
    [DataContract]
    [KnownType(typeof(UserTicket))]
    [KnownType(typeof(DataObjectTicket))]
    [KnownType(typeof(AnonymousTicket))]
    public abstract class Ticket : Communication.TicketSecurity.Ticket
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Ticket));

        [DataMember]
        public DateTime UtcExpirationTime { get; set; }

        public override string ToString()
        {
            using (var stream = new MemoryStream())
            {
                Serializer.WriteObject(stream, this);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static Ticket DeserializeTicket(string value)
        {
            if (value == null) throw new ArgumentNullException("value");
            using (var stream = new MemoryStream(Convert.FromBase64String(value)))
            {
                return (Ticket)Serializer.ReadObject(stream);
            }
        }
    }

    /// <summary>
    /// Ticket of a signed-in user.
    /// </summary>
    [DataContract]
    public class UserTicket : Ticket
    {
        [DataMember] public UserRef User { get; set; }
        [DataMember] public string UserDomainAndName { get; set; }

        /// <summary>
        /// The membership provider's own token for this sign-in, when it has one.
        /// </summary>
        [DataMember] public string ExtendedToken { get; set; }
    }

    /// <summary>
    /// Technical ticket of a data object (an instrument controller) that calls on its own behalf.
    /// </summary>
    [DataContract]
    public class DataObjectTicket : Ticket
    {
        [DataMember] public int DataObjectId { get; set; }
        [DataMember] public string DataObjectName { get; set; }
    }

    /// <summary>
    /// Ticket of a caller that has not signed in; only anonymous operations accept it.
    /// </summary>
    [DataContract]
    public class AnonymousTicket : Ticket
    {
        public AnonymousTicket()
        {
            UtcExpirationTime = DateTime.MaxValue;
        }
    }
}
