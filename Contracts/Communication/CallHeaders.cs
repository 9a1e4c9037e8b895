/*
 * Puts the caller's ticket and process identity into outgoing WCF message headers, and reads them
 * back from the incoming headers of the current call on the service side. The writer and both
 * readers must use the same header names and Namespace.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Agilent.CyvaVik.Communication.TicketSecurity;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// The message headers that carry the caller's ticket and <see cref="CallerInfo"/>.
    /// </summary>
    internal static class CallHeaders
    {
        internal const string Namespace = "urn:Agilent.CyvaVik.Communication";
        private const string TicketHeader = "Ticket";
        private const string CallerHeader = "CallerInfo";

        /// <summary>
        /// Computed once per process and sent unchanged with every message.
        /// </summary>
        private static readonly CallerInfo Caller = CallerInfo.OfThisProcess();

        internal static void Write(MessageHeaders headers, Ticket ticket)
        {
            // Without a ticket the header is left out, and ReadTicket then returns null.
            if (ticket != null)
            {
                headers.Add(MessageHeader.CreateHeader(TicketHeader, Namespace, ticket.ToString()));
            }
            headers.Add(MessageHeader.CreateHeader(CallerHeader, Namespace, Caller));
        }

        internal static string ReadTicket(OperationContext context)
        {
            MessageHeaders headers = context.IncomingMessageHeaders;
            int index = headers.FindHeader(TicketHeader, Namespace);
            // The ticket is sent as the string from its ToString, so it is read back as a string.
            return index < 0 ? null : headers.GetHeader<string>(index);
        }

        internal static CallerInfo ReadCallerInfo(OperationContext context)
        {
            MessageHeaders headers = context.IncomingMessageHeaders;
            int index = headers.FindHeader(CallerHeader, Namespace);
            return index < 0 ? null : headers.GetHeader<CallerInfo>(index);
        }
    }
}
