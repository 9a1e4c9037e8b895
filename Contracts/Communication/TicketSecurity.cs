using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Communication.TicketSecurity
{
    /// <summary>
    /// A ticket as the transport carries it: the client puts the string that <see cref="object.ToString"/>
    /// gives into a header of every message, and the service reads it back into the security ticket.
    /// </summary>
    [DataContract]
    public abstract class Ticket
    {
    }
}
