/*
 * The session under a Connection: the server's base URI, the ticket that every call carries (a
 * user's, a data object's for a technical session) and one client for each service the library
 * calls (Entity, Security, Notification, ActivityLog). Logins go to the security service with the
 * anonymous ticket. Each client stays the same object for the whole session; in per-call mode
 * every call gets a channel proxy (with its channel factory) of its own that is closed after the
 * call, in single-channel mode the client keeps one channel proxy for all calls. A call that fails
 * for the channel's sake (ConnectionFailureException) drops the kept proxy and raises Faulted.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Agilent.CyvaVik.ActivityLog;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.Notification;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.ClientServices.ActivityLog;

namespace Agilent.CyvaVik.SharedServices.ClientServices
{
    internal sealed class InnerConnection : IDisposable
    {
        private readonly Uri _connectionUri;
        private readonly Uri _resolvedConnectionUri;
        private readonly Ticket _ticket;
        private readonly ServiceClient<IEntityService> _entityClient;
        private readonly ServiceClient<ISecurityService> _securityClient;
        private readonly ServiceClient<INotificationService> _notificationClient;
        private readonly ServiceClient<IActivityLogService> _activityLogClient;
        private volatile bool _singleChannel;
        private User _currentUser;
        private ActivityLogManager _activityLogManager;

        /// <summary>
        /// Signs in without credentials: the server answers with its default user where it needs
        /// no login, and with the signed-in account under single sign-on.
        /// </summary>
        public InnerConnection(string connectionString, bool useSingleSignOn)
            : this(connectionString, null, security => security.ObtainDefaultUserTicket())
        {
        }

        /// <summary>
        /// Goes on with a ticket obtained before: a user's or a data object's.
        /// </summary>
        public InnerConnection(string connectionString, Ticket ticket)
            : this(connectionString, ticket, null)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException("ticket");
            }
        }

        public InnerConnection(string connectionString, string login, string domain, string password)
            : this(connectionString, null, security => security.ObtainUserTicket(login, domain, password))
        {
        }

        private InnerConnection(string connectionString, Ticket ticket, Func<ISecurityService, Ticket> obtainTicket)
        {
            _connectionUri = new Uri(connectionString);
            // Services are resolved relative to the base URI, which therefore has to end in '/'.
            _resolvedConnectionUri = _connectionUri.AbsolutePath.EndsWith("/")
                ? _connectionUri
                : new Uri(_connectionUri.GetLeftPart(UriPartial.Path) + "/");

            if (ticket == null && obtainTicket != null)
            {
                using (var proxy = new SecurityServiceExceptionHandlingProxy(_resolvedConnectionUri, new AnonymousTicket()))
                {
                    ticket = obtainTicket(proxy.GetTransparentProxy());
                }
            }
            _ticket = ticket;

            _entityClient = new ServiceClient<IEntityService>(this, () => new EntityServiceExceptionHandlingProxy(_resolvedConnectionUri, _ticket));
            _securityClient = new ServiceClient<ISecurityService>(this, () => new SecurityServiceExceptionHandlingProxy(_resolvedConnectionUri, _ticket));
            _notificationClient = new ServiceClient<INotificationService>(this, () => new NotificationServiceExceptionHandlingProxy(_resolvedConnectionUri, _ticket));
            _activityLogClient = new ServiceClient<IActivityLogService>(this, () => new ActivityLogServiceExceptionHandlingProxy(_resolvedConnectionUri, _ticket));
        }

        public event EventHandler Faulted;

        public Uri ConnectionUri
        {
            get { return _connectionUri; }
        }

        public Uri ResolvedConnectionUri
        {
            get { return _resolvedConnectionUri; }
        }

        public bool IsUserSession
        {
            get { return _ticket is UserTicket; }
        }

        public bool IsTechnicalSession
        {
            get { return _ticket is DataObjectTicket; }
        }

        public UserTicket UserTicket
        {
            get { return _ticket as UserTicket; }
        }

        public DataObjectTicket TechnicalTicket
        {
            get { return _ticket as DataObjectTicket; }
        }

        /// <summary>
        /// The signed-in user, read once from the security service.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                if (_currentUser == null && IsUserSession)
                {
                    _currentUser = SecurityClient.GetMappedUserByRef(UserTicket.User);
                }
                return _currentUser;
            }
        }

        public IEntityService EntityClient
        {
            get { return _entityClient.Client; }
        }

        public ISecurityService SecurityClient
        {
            get { return _securityClient.Client; }
        }

        public INotificationService NotificationClient
        {
            get { return _notificationClient.Client; }
        }

        public IActivityLogService ActivityLogClient
        {
            get { return _activityLogClient.Client; }
        }

        public IActivityLogManager GetActivityLogManager()
        {
            return _activityLogManager ?? (_activityLogManager = new ActivityLogManager(this));
        }

        public IActivityLogViewer GetActivityLogViewer()
        {
            return _activityLogManager ?? (_activityLogManager = new ActivityLogManager(this));
        }

        public void EnterSingleChannelMode()
        {
            _singleChannel = true;
        }

        public void LeaveSingleChannelMode()
        {
            _singleChannel = false;
            ReleaseChannels();
        }

        public void Dispose()
        {
            LeaveSingleChannelMode();
        }

        private void ReleaseChannels()
        {
            _entityClient.Release();
            _securityClient.Release();
            _notificationClient.Release();
            _activityLogClient.Release();
        }

        private void OnFaulted()
        {
            EventHandler faulted = Faulted;
            if (faulted != null)
            {
                faulted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The client of one service: a transparent proxy of <typeparamref name="T"/> that hands
        /// each call to a channel proxy, a new one for every call or the kept one.
        /// </summary>
        private sealed class ServiceClient<T> : RealProxy, IRemotingTypeInfo where T : class
        {
            private readonly InnerConnection _owner;
            private readonly Func<ChannelProxy<T>> _createChannel;
            private ChannelProxy<T> _keptChannel;

            public ServiceClient(InnerConnection owner, Func<ChannelProxy<T>> createChannel)
                : base(typeof(T))
            {
                _owner = owner;
                _createChannel = createChannel;
                Client = (T)GetTransparentProxy();
            }

            public T Client { get; private set; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodBase.DeclaringType == typeof(object))
                {
                    object own = call.MethodBase.Invoke(this, call.Args);
                    return new ReturnMessage(own, null, 0, call.LogicalCallContext, call);
                }

                ChannelProxy<T> channel = AcquireChannel();
                try
                {
                    object[] args = call.Args;
                    object result = call.MethodBase.Invoke(channel.GetTransparentProxy(), args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    if (e.InnerException is ConnectionFailureException)
                    {
                        Release(channel);
                        _owner.OnFaulted();
                    }
                    return new ReturnMessage(e.InnerException, call);
                }
                finally
                {
                    if (channel != _keptChannel)
                    {
                        channel.Dispose();
                    }
                }
            }

            private ChannelProxy<T> AcquireChannel()
            {
                if (!_owner._singleChannel)
                {
                    return _createChannel();
                }
                lock (this)
                {
                    return _keptChannel ?? (_keptChannel = _createChannel());
                }
            }

            public void Release()
            {
                lock (this)
                {
                    if (_keptChannel != null)
                    {
                        _keptChannel.Dispose();
                        _keptChannel = null;
                    }
                }
            }

            private void Release(ChannelProxy<T> channel)
            {
                lock (this)
                {
                    if (channel == _keptChannel)
                    {
                        _keptChannel = null;
                    }
                }
            }

            string IRemotingTypeInfo.TypeName
            {
                get { return typeof(T).FullName; }
                set { }
            }

            bool IRemotingTypeInfo.CanCastTo(Type fromType, object o)
            {
                return fromType.IsAssignableFrom(typeof(T));
            }
        }
    }
}
