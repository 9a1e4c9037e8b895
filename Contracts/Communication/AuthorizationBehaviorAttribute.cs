using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Communication
{
    /// <summary>
    /// Marks a service operation that callers without a valid ticket may call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AllowAnonymousAttribute : Attribute
    {
    }

    /// <summary>
    /// Service behaviour of every service: refuses a call whose message carries no valid ticket
    /// (<see cref="AuthenticationException"/>) unless its operation is marked
    /// <see cref="AllowAnonymousAttribute"/>, and answers an exception with a fault that carries the
    /// exception, so that <see cref="ChannelProxy{T}"/> throws it again on the client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AuthorizationBehaviorAttribute : Attribute, IServiceBehavior
    {
        /// <summary>
        /// Set by the server: tells whether a ticket is one that it issued and still honours.
        /// Unset, any unexpired ticket of a user or a data object passes.
        /// </summary>
        public static Func<Ticket, bool> TicketValidator { get; set; }

        internal static bool IsValid(Ticket ticket)
        {
            if (ticket == null || ticket is AnonymousTicket || ticket.UtcExpirationTime < DateTime.UtcNow)
            {
                return false;
            }
            Func<Ticket, bool> validator = TicketValidator;
            return validator == null || validator(ticket);
        }

        /// <summary>
        /// Adds the behaviour to a host of a service class that carries the attribute, where the
        /// runtime has not done so from the class's attributes (Mono does not).
        /// </summary>
        public static void ApplyTo(ServiceHostBase host)
        {
            Type serviceType = host.Description.ServiceType;
            if (host.Description.Behaviors.Find<AuthorizationBehaviorAttribute>() == null
                && serviceType != null && serviceType.IsDefined(typeof(AuthorizationBehaviorAttribute), true))
            {
                host.Description.Behaviors.Add(new AuthorizationBehaviorAttribute());
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            // The ticket check wraps each operation's invoker, which operation behaviours install.
            foreach (ServiceEndpoint endpoint in endpoints)
            {
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    if (operation.Behaviors.Find<TicketCheck>() == null
                        && !IsAnonymous(serviceDescription.ServiceType, operation.SyncMethod))
                    {
                        operation.Behaviors.Add(new TicketCheck());
                    }
                }
            }
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            var errorHandler = new ExceptionFaultHandler();
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                if (channelDispatcher != null)
                {
                    channelDispatcher.ErrorHandlers.Add(errorHandler);
                }
            }
        }

        private static bool IsAnonymous(Type serviceType, MethodInfo contractMethod)
        {
            if (contractMethod == null) return false;
            if (contractMethod.IsDefined(typeof(AllowAnonymousAttribute), true)) return true;
            if (serviceType == null || !contractMethod.DeclaringType.IsAssignableFrom(serviceType)) return false;

            InterfaceMapping map = serviceType.GetInterfaceMap(contractMethod.DeclaringType);
            int index = Array.IndexOf(map.InterfaceMethods, contractMethod);
            return index >= 0 && map.TargetMethods[index].IsDefined(typeof(AllowAnonymousAttribute), true);
        }

        private sealed class TicketCheck : IOperationBehavior
        {
            public void Validate(OperationDescription operationDescription)
            {
            }

            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
            {
            }

            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                dispatchOperation.Invoker = new TicketCheckingInvoker(dispatchOperation.Invoker);
            }
        }

        private sealed class TicketCheckingInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker _inner;

            public TicketCheckingInvoker(IOperationInvoker inner)
            {
                _inner = inner;
            }

            public bool IsSynchronous
            {
                get { return _inner.IsSynchronous; }
            }

            public object[] AllocateInputs()
            {
                return _inner.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                Check();
                return _inner.Invoke(instance, inputs, out outputs);
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                Check();
                return _inner.InvokeBegin(instance, inputs, callback, state);
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                return _inner.InvokeEnd(instance, out outputs, result);
            }

            private static void Check()
            {
                if (!IsValid(TrustedConnection.CurrentTicket))
                {
                    // Wrapped as the method invoker wraps what an operation throws: Mono answers
                    // only such exceptions with a fault; ProvideFault unwraps it again.
                    throw new TargetInvocationException(new AuthenticationException("The call carries no valid ticket."));
                }
            }
        }

        private sealed class ExceptionFaultHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return true;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                while (error is TargetInvocationException && error.InnerException != null)
                {
                    error = error.InnerException;
                }
                if (error is FaultException)
                {
                    return;
                }
                var faultException = new FaultException<ExceptionDetail>(ExceptionTransfer.Pack(error), new FaultReason(error.Message));
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
            }
        }
    }
}
