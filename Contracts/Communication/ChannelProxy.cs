using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using Agilent.CyvaVik.Communication.TicketSecurity;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// A transparent proxy of the service contract <typeparamref name="T"/>: each call opens a WCF
    /// channel to the service, sends the ticket and the caller's info in the message headers, and
    /// closes the channel again. An exception that the service threw is thrown here as the same type.
    /// </summary>
    public class ChannelProxy<T> : RealProxy, IRemotingTypeInfo, IDisposable where T : class
    {
        private readonly Ticket _ticket;
        private ChannelFactory<T> _factory;

        /// <param name="serviceUri">Address of the service.</param>
        /// <param name="encrypted">Kept for the callers; the transport is the plain HTTP binding of <see cref="ServiceBinding"/>.</param>
        public ChannelProxy(Uri serviceUri, bool encrypted)
            : this(serviceUri, encrypted, null)
        {
        }

        public ChannelProxy(Uri serviceUri, bool encrypted, Ticket ticket)
            : base(typeof(T))
        {
            if (serviceUri == null) throw new ArgumentNullException("serviceUri");
            _ticket = ticket;
            _factory = new ChannelFactory<T>(ServiceBinding.Create(), new EndpointAddress(serviceUri));
        }

        public new T GetTransparentProxy()
        {
            return (T)base.GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var callMsg = (IMethodCallMessage)msg;
            try
            {
                return InvokeMethod(callMsg);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, callMsg);
            }
        }

        /// <summary>
        /// Makes the call; throws what the call threw.
        /// </summary>
        protected virtual IMethodReturnMessage InvokeMethod(IMethodCallMessage callMsg)
        {
            if (callMsg.MethodBase.DeclaringType == typeof(IDisposable))
            {
                Dispose();
                return new ReturnMessage(null, null, 0, callMsg.LogicalCallContext, callMsg);
            }
            if (callMsg.MethodBase.DeclaringType == typeof(object))
            {
                object result = callMsg.MethodBase.Invoke(this, callMsg.Args);
                return new ReturnMessage(result, null, 0, callMsg.LogicalCallContext, callMsg);
            }
            if (_factory == null) throw new ObjectDisposedException(GetType().Name);

            T channel = _factory.CreateChannel();
            var communicationObject = (ICommunicationObject)channel;
            try
            {
                object[] args = callMsg.Args;
                object result;
                using (new OperationContextScope((IContextChannel)channel))
                {
                    CallHeaders.Write(OperationContext.Current.OutgoingMessageHeaders, _ticket);
                    result = callMsg.MethodBase.Invoke(channel, args);
                }
                return new ReturnMessage(result, args, args.Length, callMsg.LogicalCallContext, callMsg);
            }
            catch (TargetInvocationException e)
            {
                var fault = e.InnerException as FaultException<ExceptionDetail>;
                throw fault != null ? ExceptionTransfer.Unpack(fault) : e.InnerException;
            }
            finally
            {
                Close(communicationObject);
            }
        }

        public void Dispose()
        {
            if (_factory != null)
            {
                Close(_factory);
                _factory = null;
            }
        }

        private static void Close(ICommunicationObject communicationObject)
        {
            // On Mono aborting a channel also disposes its factory: abort only what is faulted.
            if (communicationObject.State == CommunicationState.Faulted)
            {
                communicationObject.Abort();
                return;
            }
            try
            {
                communicationObject.Close();
            }
            catch (CommunicationException)
            {
                communicationObject.Abort();
            }
            catch (TimeoutException)
            {
                communicationObject.Abort();
            }
        }

        #region IRemotingTypeInfo

        string IRemotingTypeInfo.TypeName
        {
            get { return typeof(T).FullName; }
            set { }
        }

        bool IRemotingTypeInfo.CanCastTo(Type fromType, object o)
        {
            return fromType.IsAssignableFrom(typeof(T));
        }

        #endregion
    }
}
