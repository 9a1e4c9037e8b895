using System;
using System.ServiceModel;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security
{
    /// <summary>
    /// The ticket of the caller whose service call is being handled: the one in the header of the
    /// incoming message, or, outside a service call, the one set on this thread.
    /// </summary>
    public static class TrustedConnection
    {
        private const string TicketProperty = "Agilent.CyvaVik.Security.TrustedConnection.Ticket";

        [ThreadStatic]
        private static Ticket _threadTicket;

        private sealed class TicketHolder
        {
            public Ticket Ticket;
        }

        /// <summary>
        /// Null when the caller sent no ticket or one that cannot be read.
        /// </summary>
        public static Ticket CurrentTicket
        {
            get
            {
                OperationContext context = OperationContext.Current;
                if (context == null)
                {
                    return _threadTicket;
                }
                object holder;
                if (!context.IncomingMessageProperties.TryGetValue(TicketProperty, out holder))
                {
                    holder = new TicketHolder { Ticket = ReadTicket(context) };
                    context.IncomingMessageProperties[TicketProperty] = holder;
                }
                return ((TicketHolder)holder).Ticket;
            }
            set
            {
                OperationContext context = OperationContext.Current;
                if (context == null)
                {
                    _threadTicket = value;
                }
                else
                {
                    context.IncomingMessageProperties[TicketProperty] = new TicketHolder { Ticket = value };
                }
            }
        }

        /// <summary>
        /// The current ticket when it is a user's, else null.
        /// </summary>
        public static UserTicket CurrentUserTicket
        {
            get { return CurrentTicket as UserTicket; }
        }

        private static Ticket ReadTicket(OperationContext context)
        {
            string value = CallHeaders.ReadTicket(context);
            if (value == null)
            {
                return null;
            }
            try
            {
                return Ticket.DeserializeTicket(value);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
