/*
 * Owns one client session to the instrument-management server. Each public constructor first
 * compares the client assembly version with the server's, through an anonymous call. It then
 * builds the authenticated InnerConnection for single sign-on, a ticket, or a login, creates the
 * repositories that share this Connection, and logs the creation. The storage credentials captured
 * at construction are used only when Storage is first read. State follows per-call versus
 * single-channel mode, faults and closing. Close tears down the inner connection, some
 * repositories and storage, and because InnerConnection can be set only once, a closed Connection
 * cannot be reopened.
 */
using System;
using System.ServiceModel;
using Agilent.CyvaVik.Communication.ClientService;
using Agilent.CyvaVik.Diagnostics;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices.ClientServices;
using Agilent.CyvaVik.SharedServices.Security;
using Storage = Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents object connection.
    /// </summary>
    public sealed class Connection : IDisposable
    {
        /// <summary>
        /// Key for this server's own ticket inside a ticket container. The ticket constructor reads
        /// it and GetTicketContainer writes it.
        /// </summary>
        private const string OlssTicketKey = "olss";

        private InnerConnection _innerConnection;

        private ApplicationRepository _applications;
        private ProjectRepository _projects;
        private InstrumentRepository _instruments;
        private InstrumentControllerRepository _controllers;
        private InstrumentDriverRepository _drivers;
        private SecurityManagement _securityManager;
        private Reporting _reporting;
        private PrintServerRepository _printServers;
        private PrinterRepository _printers;

        /// <summary>
        /// Null for single sign-on, a clone of the ticket container for ticket logins, and the
        /// credentials for login/password. It is handed to Storage when Storage is first created.
        /// </summary>
        private Storage.AuthParams _storageAuthParams;

        /// <summary>
        /// Creates new connection object.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        public Connection(string connectionString)
            : this(connectionString, false)
        {
        }

        /// <summary>
        /// Creates new connection object.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="login">Login name.</param>
        /// <param name="password">Password.</param>
        public Connection(string connectionString, string login, string password)
            : this(connectionString, login, string.Empty, password)
        { }

        /// <summary>
        /// Starts as true, which matches the PerCallConnection state that the InnerConnection
        /// setter assigns.
        /// </summary>
        private bool _reconnectForEveryCall = true;
    
        /// <summary>
        /// Creates new connection object.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="useSingleSignOn">Indicates to use SingleSignOn or not.</param>
        public Connection(string connectionString, bool useSingleSignOn)
        {
            // Runs before any session is built, so an incompatible server throws
            // ServerVersionIncompatibilityException before any login is attempted.
            CheckServerVersion(new Uri(connectionString));

            // Single sign-on gives storage no explicit credentials.
            _storageAuthParams = null;

            InnerConnection = new InnerConnection(connectionString, useSingleSignOn);
            InitializeRepositories();
            Log.ConnectionCreated(this);
        }

        /// <summary>
        /// Creates new connection object.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="ticket">Ticket</param>
        public Connection(string connectionString, string ticket)
        {
            CheckServerVersion(new Uri(connectionString));
            // A bare ticket is wrapped in a container under OlssTicketKey, so bare tickets and
            // containers both go through the same lookup below.
            TicketContainer container = ReadTicketContainer(ticket);
            Ticket olssTicket = Ticket.DeserializeTicket(container.Get(OlssTicketKey));

            // Storage receives a clone of the whole container, so any extra tickets in it reach
            // storage, while the session itself uses only the olss ticket.
            _storageAuthParams = new Storage.AuthParams()
            {
                Tickets = container.Clone()
            };

            InnerConnection = new InnerConnection(connectionString, olssTicket);
            InitializeRepositories();
            Log.ConnectionCreated(this);
        }

        /// <summary>
        ///	Creates new connection object.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="login">Login name.</param>
        /// <param name="domain">Domain.</param>
        /// <param name="password">Password.</param>
        public Connection(string connectionString, string login, string domain, string password)
        {
            CheckServerVersion(new Uri(connectionString));

            // Storage gets the same login, domain and password as the session.
            _storageAuthParams = new Storage.AuthParams()
            {
                Login = login,
                Password = password,
                Domain = domain
            };

            InnerConnection = new InnerConnection(connectionString, login, domain, password);
            InitializeRepositories();
            Log.ConnectionCreated(this);
        }

        private static TicketContainer ReadTicketContainer(string ticket)
        {
            // TicketContainer.IsItContainer decides whether the string is a container or a single
            // ticket.
            if (TicketContainer.IsItContainer(ticket))
            {
                return new TicketContainer(ticket);
            }
            else
            {
                TicketContainer container = new TicketContainer();
                container.Set(OlssTicketKey, ticket);
                return container;
            }
        }

        #region Static checking

        /// <summary>
        /// Compares the client assembly version with the version the server reports. A client major
        /// part above the server's, or a higher minor part within the same major, throws; for
        /// example, client 2.3 against server 2.2 fails, while client 1.5 against server 2.2 passes.
        /// Any difference in major, minor or build that gets past that check is only logged; for
        /// example, client 2.2 build 10 against server 2.2 build 12. The revision part is never
        /// compared.
        /// </summary>
        private static void CheckServerVersion(Uri connectionUri)
        {
                Version v = typeof(Connection).Assembly.GetName().Version;
                var serverInfo = GetServerInfo(connectionUri); 
                if ((v.Major > serverInfo.MajorVersion) ||
                    (v.Major == serverInfo.MajorVersion && v.Minor > serverInfo.MinorVersion))
                {
                    Log.ServerVersionIncompatibility(serverInfo.Version, v.ToString());
                    throw new ServerVersionIncompatibilityException(serverInfo.Version, v.ToString());
                }

                if ((v.Major != serverInfo.MajorVersion) ||
                    (v.Build != serverInfo.BuildVersion) ||
                    (v.Minor != serverInfo.MinorVersion))
                {
                    Log.ServerVersionMissmatched(serverInfo.Version, v.ToString());
                }
        }

        /// <summary>
        /// Returns false on any exception, including network failures from GetServerInfo, unless
        /// throwIfFailed is set. In that case the bare throw rethrows with the original stack.
        /// </summary>
        public static bool Test(Uri connectionUri, bool throwIfFailed)
        {
            try
            {
                CheckServerVersion(connectionUri);
                return true;
            }
            catch (Exception)
            {
                if (throwIfFailed)
                {
                    throw;
                }
                return false;
            }
        }

        public static ServerInfo GetServerInfo(Uri connectionUri)
        {
            // An anonymous ticket lets this call work before any login. The proxy is disposed as
            // soon as the info has been read.
            using (var proxy = new EntityServiceExceptionHandlingProxy(connectionUri, new AnonymousTicket()))
            {
                var rawServerInfo = proxy.GetTransparentProxy().GetServerInfo();
                return new ServerInfo(rawServerInfo);
            }
        }

        public ServerInfo GetServerInfo()
        {
            // Uses the authenticated client, so after Close it throws ConnectionNotOpenException
            // through the InnerConnection getter.
            var rawServerInfo = InnerConnection.EntityClient.GetServerInfo();
            return new ServerInfo(rawServerInfo);
        }

        #endregion

        #region Public members

        /// <summary>
        /// The getter throws ConnectionNotOpenException once Close has nulled the field, so every
        /// member that reads it fails after Close.
        /// </summary>
        internal InnerConnection InnerConnection
        {
            get
            {
                if (_innerConnection == null)
                {
                    throw new ConnectionNotOpenException();
                }
                return _innerConnection;
            }
            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("InnerConnection");
                }
                // Set-once rule: the constructors assign this exactly once, and a second
                // assignment throws instead of replacing the session and its Faulted subscription.
                if (_innerConnection != null)
                {
                    throw new InvalidOperationException("InnerConnection was already set");
                }
                _innerConnection = value;
                _innerConnection.Faulted += OnFaulted;

                // A new inner connection always starts in per-call mode, in step with the default
                // of _reconnectForEveryCall.
                _state = ConnectionState.PerCallConnection;
            }
        }

        public void Close()
        {
            if (_innerConnection != null)
            {
                // State becomes Closed before teardown. A second Close finds the fields null and
                // does nothing more.
                this._state = ConnectionState.Closed;
                DestroyRepositories();
                _innerConnection.Dispose();
                _innerConnection = null;
                _currentUser = null;
            }
            // Storage is disposed independently, so it is released even if the inner connection
            // was already gone.
            if (_storage != null)
            {
                _storage.Dispose();
                _storage = null;
            }
        }

        /// <summary>
        /// Whether to reconnect after each client/server call.
        /// </summary>
        public bool ReconnectForEveryCall
        {
            get
            {
                return _reconnectForEveryCall;
            }
            set
            {
                // Acts only on a real change. True returns to per-call mode and leaves
                // single-channel mode; false marks the state Open and keeps one channel.
                if (_reconnectForEveryCall != value)
                {
                    _reconnectForEveryCall = value;
                    if (_reconnectForEveryCall)
                    {
                        this._state = ConnectionState.PerCallConnection;
                        _innerConnection.LeaveSingleChannelMode();
                    }
                    else
                    {
                        this._state = ConnectionState.Open;
                        _innerConnection.EnterSingleChannelMode();
                    }
                }
            }
        }

        /// <summary>
        /// The caller disposes the returned scope to end the long operation.
        /// </summary>
        public IDisposable EnterLongOperationScope()
        {
            return new LongOperationScope(this);
        }

        public ConnectionState State
        {
            get
            {
                return _state;
            }
        }

        private void OnFaulted(object sender, EventArgs e)
        {
            // A fault is recorded only in single-channel mode; in per-call mode the state is left
            // unchanged.
            if (!ReconnectForEveryCall)
            {
                this._state = ConnectionState.Faulted;
            }
        }

        /// <summary>
        /// Returns connection string.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return InnerConnection.ConnectionUri.ToString();
            }
        }

        /// <summary>
        /// Has to be null or a proper uri
        /// </summary>
        public Uri ConnectionUri
        {
            get
            {
                return InnerConnection.ConnectionUri;
            }
        }

        public Uri ResolvedConnectionUri
        {
            get
            {
                return InnerConnection.ResolvedConnectionUri;
            }
        }

        ConnectionState _state;

        TechnicalSession _currentTechnicalSession;

        /// <summary>
        /// Returns current technical session instance.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TechnicalSession CurrentTechnicalSession
        {
            get
            {
                // Created on first read and cached. It throws WrongConnectionTypeException when
                // the session is not a technical one.
                if (_currentTechnicalSession == null)
                {
                    if (!this.IsTechnicalSession)
                    {
                        throw new WrongConnectionTypeException();
                    }

                    _currentTechnicalSession = new TechnicalSession(_innerConnection.TechnicalTicket);
                }
                return _currentTechnicalSession;
            }
        }

        UserSession _currentUser;

        /// <summary>
        /// Returns current user.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public UserSession CurrentUser
        {
            get
            {
                // Created on first read and cached until Close clears it. It throws
                // WrongConnectionTypeException for non-user sessions.
                if (_currentUser == null)
                {
                    if (!this.IsUserSession)
                    {
                        throw new WrongConnectionTypeException();
                    }

                    _currentUser = new UserSession(this, _innerConnection.UserTicket);
                }
                return _currentUser;
            }
        }

        public TicketContainer GetTicketContainer(bool includeStorageTickets)
        {
            TicketContainer container = new TicketContainer();
            // Reading CurrentUser here means a technical session throws
            // WrongConnectionTypeException.
            container.Set(OlssTicketKey, CurrentUser.BareOlssTicketValue);
            // Reading Storage creates it on first use, which costs a server-info call.
            if (includeStorageTickets && Storage.Repository != null)
            {
                TicketContainer storageContainer = ((Storage.IStorageTicketFactory)Storage.Repository).GetTicketsForExternalUse();
                if (storageContainer != null)
                {
                    container.AddAllTickets(storageContainer);
                }
            }
            return container;
        }

        Site _root;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Site Root
        {
            get
            {
                // Cached after the first read. ReadRoot always fetches a fresh Site without
                // updating this cache.
                return _root ?? (_root = ReadRoot());
            }
        }

        public Site ReadRoot()
        {
            return new Site(this, InnerConnection.EntityClient.ReadSite());
        }

        public ApplicationRepository Applications
        {
            get
            {
                return _applications;
            }
        }

        public ProjectRepository Projects
        {
            get
            {
                return _projects;
            }
        }

        public InstrumentRepository Instruments
        {
            get
            {
                return _instruments;
            }
        }

        public InstrumentControllerRepository Controllers
        {
            get
            {
                return _controllers;
            }
        }

        public InstrumentDriverRepository Drivers
        {
            get
            {
                return _drivers;
            }
        }

        public SecurityManagement Security
        {
            get
            {
                return _securityManager;
            }
        }

        public Reporting Reporting
        {
            get
            {
                return _reporting;
            }
        }

        public bool IsUserSession
        {
            get
            {
                return _innerConnection.IsUserSession;
            }
        }

        public bool IsTechnicalSession
        {
            get
            {
                return _innerConnection.IsTechnicalSession;
            }
        }

        public PrintServerRepository PrintServers
        {
            get
            {
                return _printServers;
            }
        }

        public PrinterRepository Printers
        {
            get
            {
                return _printers;
            }
        }

        public Storage.Storage Storage
        {
            get
            {
               
                    // Built on first read from the server's storage parameters and root path,
                    // together with the credentials captured by the constructor.
                    if (_storage == null)
                    {
                        ServerInfo si = this.GetServerInfo();
                        _storage = new Storage.Storage(si.StorageParams, si.StorageRootPath, _storageAuthParams);
                    }
                    return _storage;
                
            }
        }

        Storage.Storage _storage;

        #region IDisposable Members

        public void Dispose()
        {
            if (_innerConnection == null)
            {
                throw new ObjectDisposedException(this.GetType().ToString());
            }
            Close();
            Log.ConnectionDisposed(this);
        }

        #endregion

        #endregion

        #region Private members

        /// <summary>
        /// Runs once per constructor, after InnerConnection is set. Every repository receives this
        /// Connection.
        /// </summary>
        private void InitializeRepositories()
        {
            _projects = new ProjectRepository(this);
            _instruments = new InstrumentRepository(this);
            _applications = new ApplicationRepository(this);
            _controllers = new InstrumentControllerRepository(this);
            _drivers = new InstrumentDriverRepository(this);
            _securityManager = new SecurityManagement(this);
            _reporting = new Reporting(this);
            _printServers = new PrintServerRepository(this);
            _printers = new PrinterRepository(this);
        }

        private void DestroyRepositories()
        {
            _projects = null;
            _instruments = null;
            _applications = null;
            _controllers = null;
            _drivers = null;
            _securityManager = null;
        }


        public string LicenseServer
        {
            get
            {
                // Makes a fresh server call on every read; nothing is cached.
                var serverInfo = InnerConnection.EntityClient.GetServerInfo();
                return serverInfo.LicenseServer;
            }
        }

        #endregion

    }
}
