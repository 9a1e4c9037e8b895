using System;
using Agilent.CyvaVik.Communication.TicketSecurity;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// Makes clients of the service contract <typeparamref name="T"/>.
    /// </summary>
    public abstract class ClientFactory<T> where T : class
    {
        public abstract ChannelHolder<T> GetClient();
    }

    /// <summary>
    /// Makes clients that send the given ticket with every call.
    /// </summary>
    public class TokenSecurityClientFactory<T> : ClientFactory<T> where T : class
    {
        private readonly Uri _serviceUri;
        private readonly bool _encrypted;
        private readonly Ticket _ticket;

        public TokenSecurityClientFactory(Uri serviceUri, bool encrypted, Ticket ticket)
        {
            _serviceUri = serviceUri;
            _encrypted = encrypted;
            _ticket = ticket;
        }

        public override ChannelHolder<T> GetClient()
        {
            return new ChannelHolder<T>(new ChannelProxy<T>(_serviceUri, _encrypted, _ticket));
        }
    }

    /// <summary>
    /// A client of the service contract <typeparamref name="T"/>; dispose it when done.
    /// </summary>
    public class ChannelHolder<T> : IDisposable where T : class
    {
        private readonly ChannelProxy<T> _proxy;

        public ChannelHolder(ChannelProxy<T> proxy)
        {
            _proxy = proxy;
            Channel = proxy.GetTransparentProxy();
        }

        public T Channel { get; private set; }

        public void Dispose()
        {
            _proxy.Dispose();
        }
    }
}
