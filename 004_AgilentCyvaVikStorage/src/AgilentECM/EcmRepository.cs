/*
 * Connects to an Agilent ECM server and exposes it through the storage interfaces. Reads go to
 * RepositoryBrowser and writes go to RepositoryExecutive. The constructor connects right away, in
 * one of two ways: from a ticket that holds an existing license, or by logging a user in with
 * credentials and then opening pass-through process connections from that user's license. The
 * process connection that carries the application ID backs the shared ECM object, which the
 * helpers reach through the Ecm property; that property throws once the repository is disposed or
 * was never connected. The two process license IDs can be handed out as tickets so another
 * instance can connect without credentials.
 */
using System;
using System.Collections.Generic;
using Agilent.ECMAPI;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.SharedServices.Exceptions;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
	/// <summary>
	/// Each browse and write member delegates to a helper and turns a raw ECMException into
	/// ExternalStorageException, while the path helper members call the static PathHelper directly.
	/// </summary>
	[PluggableStorage(Id)]
	public class EcmRepository : IRepository, IRepositoryBrowser, IRepositoryExecutive, IPathHelper, IStorageTicketFactory, IProjectRepository, IDisposable
	{
	    /// <summary>
	    /// Error code that TranslateException maps to a "temporarily blocked" authentication
	    /// failure.
	    /// </summary>
	    private const int ECMAccountDisabledCodeHack = -4004;

		/// <summary>
		/// Identifier passed to the attribute, wrapped in the static StorageType and written as
		/// StorageTypeId by GetCurrentStorageParams.
		/// </summary>
		public const string Id = "ECM";

		/// <summary>
		/// Keys read from StorageParams by the constructor and written back by
		/// GetCurrentStorageParams.
		/// </summary>
		public const string ServerNameParam = "ServerName";
		public const string AccountNameParam = "AccountName";
		public const string ApplicationIdParam = "ApplicationID";

		/// <summary>
		/// Ticket keys: GetTicketsForExternalUse writes this same pair and ConnectWithTicket reads
		/// it.
		/// </summary>
		private const string ConnectionWithAppId = "ecmWithAppId";
		private const string ConnectionWithoutAppId = "ecmNoAppId";

        //Standard credential logon.
		private const string InternalLoginXmlTemplate =
			"<LoginInfo><ServerName>{0}</ServerName><UserName>{1}</UserName>" +
			"<Password>{2}</Password><DomainName>{3}</DomainName>" +
			"<NTDomainName>{4}</NTDomainName><ApplicationID>{5}</ApplicationID>" +
			"<LoginType>{6}</LoginType></LoginInfo>";

        //Pass-through logon used to create additional licenses against an existing one.
		private const string ExternalLoginXmlTemplate =
			"<LoginInfo><ExistingLicenseID>{0}</ExistingLicenseID><Function>1</Function>" +
			"<LoginType>{1}</LoginType><ServerName>{2}</ServerName>" +
			"<ApplicationID>{3}</ApplicationID></LoginInfo>";

		/// <summary>
		/// License IDs of the two process connections; these are the values placed into external
		/// tickets.
		/// </summary>
		private string _ecmLicenseNoAppId;
		private string _ecmLicenseWithAppId;

        /// <summary>
        /// Set only on credential logon, where it is the license both process connections derive
        /// from, and the only connection Dispose disconnects.
        /// </summary>
        private ECMConnection _userConnection = null;
        /// <summary>
        /// Process connection opened with the application ID; _ecm is built on it.
        /// </summary>
        private ECMConnection _processConnection = null;

        private readonly string _serverName;
		private readonly string _accountName;
		private readonly string _applicationId;

        private ECM _ecm = null;

        private readonly RepositoryBrowser _browser;
		private readonly RepositoryExecutive _executive;

        private bool _disposed = false;

	    private readonly AuthParams _authParams;

        /// <summary>
        /// Single gate through which RepositoryBrowser and RepositoryExecutive reach the server, so
        /// every server call fails the same way after Dispose or without a connection.
        /// </summary>
        internal ECM Ecm
        {
            get 
            { 
                // tried to access after repo was closed
                if (_disposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                // external storage service is not opened or closed
                if (_ecm == null)
                {
                    throw new ExternalStorageException("Storage is not connected");
                };

                return _ecm;
            }
        }

	    /// <summary>
	    /// Leaves every field unset: no connection is made, and _browser and _executive stay null.
	    /// </summary>
	    public EcmRepository()
	    {
	    }

        public static readonly StorageType StorageType = new StorageType(Id);

	    /// <summary>
	    /// Reads the server, account and application ID from StorageParams under the three
	    /// parameter keys.
	    /// </summary>
	    public EcmRepository(StorageParams storageParams, AuthParams authParams)
	        : this(
	            storageParams[ServerNameParam],
	            storageParams[AccountNameParam],
	            storageParams[ApplicationIdParam],
	            authParams)
        {
	    }

        public EcmRepository(string serverName, string accountName, string applicationId, AuthParams authParams)
        {
            _authParams = authParams;

			_serverName = serverName;
			_accountName = accountName;
			_applicationId = applicationId;

            // Connect runs before the helpers are built; if it throws, the constructor fails and
            // no instance is returned.
            Connect();

            _browser = new RepositoryBrowser(this);
	        _executive = new RepositoryExecutive(this);
        }

        //Ticket connection does not use credentials except if they are encoded in the ticket.
        private bool IsTicketBasedConnection
        {
            // Tickets take precedence over credentials: any non-null container selects the ticket
            // path, even when Login is set.
            get { return (_authParams != null) && (_authParams.Tickets != null); }
        }

        private void Connect()
        {
            if (IsTicketBasedConnection)
                ConnectWithTicket(_authParams.Tickets);
            else 
                ConnectWithCredentials();
        }

        private void ConnectWithTicket(TicketContainer ticketContainer)
        {
            // Only the with-application-ID license is required; the other is stored as read,
            // possibly empty, for later ticket export.
            _ecmLicenseWithAppId = ticketContainer.Get(ConnectionWithAppId);
            _ecmLicenseNoAppId = ticketContainer.Get(ConnectionWithoutAppId);

            if (string.IsNullOrEmpty(_ecmLicenseWithAppId))
                throw new AuthenticationException("An empty ticket was provided for connecting to Agilent ECM.");
            // LoginType P with an existing license makes a pass-through process logon; each value
            // is XML-escaped before it is inserted.
            string connectionString = string.Format(ExternalLoginXmlTemplate, XmlText(_ecmLicenseWithAppId), "P", XmlText(_serverName), XmlText(_applicationId));
            _processConnection = new ECMConnection();
            _ecm = new ECM(_processConnection);
            try
            {
                string loginResults;
                _processConnection.ConnectPassthrough(connectionString, out loginResults);
            }
            catch (ECMException e)
            {
                _processConnection = null;
                throw TranslateException(e);
            }
            catch
            {
                _processConnection = null;
                throw;
            }

            // No user connection exists in this mode, so _userConnection stays null.
            if (!_processConnection.Connected)
                throw new AuthenticationException(string.Format("User with ticket {0} cannot login to ECM server: {1}", _ecmLicenseWithAppId, _serverName));
        }
        private void ConnectWithCredentials()
        {
            _userConnection = new ECMConnection();
            // Create a dummy ecm instance.  There is no method to just connect
            // and close a DB connection in their api.
            ECM ecm = new ECM(_userConnection); ecm.ChunkFoldersByDefault = false; ecm.ChunkFilesByDefault = false;
            // LoginType U with an empty ApplicationID. The account name fills DomainName, the
            // user's domain fills NTDomainName, and the password goes into CDATA instead of being
            // escaped.
            string connectionString = string.Format(InternalLoginXmlTemplate, 
                XmlText(_serverName), 
                XmlText(_authParams.Login),
                XmlCData(_authParams.Password),
                XmlText(_accountName),
                XmlText(_authParams.Domain), "", "U");
			try
			{
				string loginResults;
				_userConnection.ConnectPassthrough(connectionString, out loginResults);
			}
			catch (ECMException e)
			{
				_userConnection = null;
				throw TranslateException(e);
			}
			catch
			{
			    _userConnection = null;
				throw;
			}

            // A logon that returns without error but leaves the connection unconnected is still
            // treated as an authentication failure.
            if (!_userConnection.Connected)
            {
                _userConnection = null;
                throw new AuthenticationException(string.Format("User {0} cannot login on ECM server: {1}", _authParams.Login, _serverName));
            }

			try
			{
			    // Both process connections derive from the user's LoginID; if either fails, the
			    // user connection is disconnected and cleared before the exception is rethrown.
			    CreatePWithAppIdConnection();
                CreatePNoAppIdConnection();
            }
			catch
			{
			    _userConnection.Disconnect();
                _userConnection = null;
				throw;
			}
		}
	    private void CreatePNoAppIdConnection()
	    {
            // This connection is used only to obtain its LoginID; the connection object itself is
            // not kept.
            ECMConnection pConnectionNoAppId = new ECMConnection();
            ECM ecm2 = new ECM(pConnectionNoAppId);
            // An empty ApplicationID yields a process license that is not bound to the
            // application.
            string connectionString = string.Format(ExternalLoginXmlTemplate, XmlText(_userConnection.LoginID), "P", XmlText(_serverName), "");
			try
			{
				string loginResults;
				pConnectionNoAppId.ConnectPassthrough(connectionString, out loginResults);
			}
            catch (ECMException e)
            {
                throw TranslateException(e);
            }

            if (!pConnectionNoAppId.Connected)
            {
                throw new AuthenticationException(string.Format("A process connection for user {0} could not be created on ECM server: {1}",
                    _authParams.Login, _serverName));
            }
            _ecmLicenseNoAppId = pConnectionNoAppId.LoginID;
        }
	    private void CreatePWithAppIdConnection()
	    {
            _processConnection = new ECMConnection();
            _ecm = new ECM(_processConnection);
			// Same pass-through logon as the one without the application ID, but it includes the
			// ID, so _ecm works under that application.
			string connectionString = string.Format(ExternalLoginXmlTemplate, XmlText(_userConnection.LoginID), "P", XmlText(_serverName), XmlText(_applicationId));
			try
			{
				string loginResults;
				_processConnection.ConnectPassthrough(connectionString, out loginResults);
			}
			catch (ECMException e)
			{
			    _processConnection = null;
			    throw TranslateException(e);
			}
			catch
			{
			    _processConnection = null;
				throw;
			}

            if (!_processConnection.Connected)
            {
                _processConnection = null;
                throw new AuthenticationException(string.Format("A process connection for user {0} could not be created on ECM server: {1}",
                    _authParams.Login, _serverName));
            }

			_ecmLicenseWithAppId = _processConnection.LoginID;
		}

		/// <summary>
		/// SecurityElement.Escape replaces &lt;, &gt;, &amp;, double quote and apostrophe with
		/// entities, so values cannot break the login XML.
		/// </summary>
		private static string XmlText(string value)
		{
			return System.Security.SecurityElement.Escape(value);
		}

		/// <summary>
		/// Wraps the value in CDATA and splits any ]]&gt; inside it across two sections, e.g.
		/// a]]&gt;b becomes &lt;![CDATA[a]]]]&gt;&lt;![CDATA[&gt;b]]&gt;; null becomes an empty
		/// section.
		/// </summary>
		private static string XmlCData(string value)
		{
			return "<![CDATA[" + (value ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>") + "]]>";
		}

		/// <summary>
		/// Used only during logon. Only the authentication branches keep the ECMException as the
		/// inner exception, and any code not listed falls through to ExternalStorageException
		/// wrapping the original.
		/// </summary>
		private static Exception TranslateException(ECMException ex)
		{
		    if (ex.ECMCode == -22 || ex.ECMCode == -1)
		        return new ProviderNotAvailableException("Could not connect to ECM server");
			if (ex.ECMCode == -6 || ex.ECMCode == -75 || ex.ECMCode == -76)
				return new AuthenticationException(ex.Message, ex);
			if (ex.ECMCode == -77)
				return new AuthenticationException("User is disabled", ex);
			if (ex.ECMCode == ECMAccountDisabledCodeHack)
			    return new AuthenticationException("User is temporarily blocked", ex);
			return new ExternalStorageException(ex);
		}

        #region Implementation of IStorageBase

        public Agilent.CyvaVik.Storage.StorageType Type
        {
            get { return StorageType; }
        }

        /// <summary>
        /// Returns a fresh StorageParams holding the three keys the StorageParams constructor
        /// reads, so together with separate AuthParams it describes an equivalent repository.
        /// </summary>
        public StorageParams GetCurrentStorageParams()
        {
            StorageParams p = new StorageParams();

            p[ServerNameParam] = _serverName;
            p[AccountNameParam] = _accountName;
            p[ApplicationIdParam] = _applicationId;
            p.StorageTypeId = Id;

            return p;
        }

        public StorageDescription GetDescription()
        {
            return new Description();
        }

        #endregion

        #region Implementation of IRepositoryBrowser

        /// <summary>
        /// Each wrapper rethrows ECMException as ExternalStorageException with the server message;
        /// exceptions the browser has already translated pass through unchanged.
        /// </summary>
        public FolderInfo GetRootFolder()
        {
            try
            {
                return _browser.GetRootFolder();
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FolderInfo GetFolderInfo(UnifiedPath folderPath)
        {
            try
            {
                return _browser.GetFolderInfo(folderPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FolderInfo[] GetFolders(UnifiedPath folderPath)
        {
            try
            {
                return _browser.GetFolders(folderPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FileInfo GetFileInfo(UnifiedPath filePath)
        {
            try
            {
                return _browser.GetFileInfo(filePath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FileInfo[] GetFiles(UnifiedPath folderPath)
        {
            try
            {
                return _browser.GetFiles(folderPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FolderInfo GetParentFolder(UnifiedPath fileOrFolderPath)
        {
            try
            {
                return _browser.GetParentFolder(fileOrFolderPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public bool DoesPathExist(UnifiedPath path)
        {
            try
            {
                return _browser.DoesPathExist(path);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public bool IsFile(UnifiedPath path)
        {
            try
            {
                return _browser.IsFile(path);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public bool IsFolder(UnifiedPath path)
        {
            try
            {
                return _browser.IsFolder(path);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Not wrapped, because the check only splits the path and never calls the server.
        /// </summary>
        public void CheckPathValidForProjects(UnifiedPath path)
        {
            _browser.CheckPathValidForProjects(path);
        }

        #endregion

        #region Implementation of IRepositoryExecutive

        public FolderInfo CreateFolder(UnifiedPath folderPath)
        {
            try
            {
                return _executive.CreateFolder(folderPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FolderInfo CreateFolder(UnifiedPath parentFolder, string name)
        {
            try
            {
                return _executive.CreateFolder(parentFolder, name);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public bool DeleteFolder(UnifiedPath path, bool recursive)
        {
            try
            {
                return _executive.DeleteFolder(path, recursive);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public FileInfo CreateEmptyFile(UnifiedPath parentFolder, string name)
        {
            try
            {
                return _executive.CreateEmptyFile(parentFolder, name);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public bool DeleteFile(UnifiedPath path)
        {
            try
            {
                return _executive.DeleteFile(path);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public void Copy(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            try
            {
                _executive.Copy(sourcePath, destinationPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        public void Move(UnifiedPath sourcePath, UnifiedPath destinationPath)
        {
            try
            {
                _executive.Move(sourcePath, destinationPath);
            }
            catch (ECMException ex)
            {
                throw new ExternalStorageException(ex.Message, ex);
            }
        }

        #endregion

        #region Implementation of IPathHelper

        /// <summary>
        /// Path operations need no connection and go straight to the static PathHelper.
        /// </summary>
        public UnifiedPath GetParentFolderPath(UnifiedPath path)
        {
            return PathHelper.GetParentFolderPath(path);
        }

        public bool IsPathValid(UnifiedPath path)
        {
            return PathHelper.IsPathValid(path);
        }

        public string GetFileName(UnifiedPath path)
        {
            return PathHelper.GetFileName(path);
        }

        public string GetParentFolderName(UnifiedPath path)
        {
            return PathHelper.GetParentFolderName(path);
        }

        public string[] Split(UnifiedPath path)
        {
            return PathHelper.Split(path);
        }

        public UnifiedPath Combine(IEnumerable<string> elements)
        {
            return PathHelper.Combine(elements);
        }

        public UnifiedPath Append(UnifiedPath path, params string[] elements)
        {
            return PathHelper.Append(path, elements);
        }

        public bool IsSubpathOf(UnifiedPath path, UnifiedPath subpath)
        {
            return PathHelper.IsSubpathOf(path, subpath);
        }

        #endregion

        /// <summary>
        /// Created on the first request and reused afterwards; it is built with this repository and
        /// false.
        /// </summary>
        IEqualityComparer<UnifiedPath> _comparer;

        public IEqualityComparer<UnifiedPath> GetPathComparer()
        {
            return _comparer ?? (_comparer = new GenericPathComparer(this, false));
        }

        /// <summary>
        /// Packs both process license IDs under the keys ConnectWithTicket reads, so another
        /// EcmRepository can reuse this session without credentials.
        /// </summary>
        public TicketContainer GetTicketsForExternalUse()
        {
            if (string.IsNullOrEmpty(ConnectionWithAppId) || string.IsNullOrEmpty(ConnectionWithoutAppId))
                throw new ExternalStorageException("An existing connection is required to create an external ticket.");

            var container = new TicketContainer();
            container.Set(ConnectionWithAppId,_ecmLicenseWithAppId);
            container.Set(ConnectionWithoutAppId, _ecmLicenseNoAppId);
            return container;
        }

	    /// <summary>
	    /// Can be called repeatedly. Only the user connection is disconnected; the process
	    /// connections and _ecm are simply released.
	    /// </summary>
	    public void Dispose()
	    {
	        if(!_disposed)
            {
                try
                {
                    if (_userConnection != null && _userConnection.Connected)
                    {
                        _userConnection.Disconnect();
                    }

                    _userConnection = null;
                    _processConnection = null;
                    _ecm = null;
                }
                catch (Exception e)
                {
                    // Failures are logged rather than thrown, and _disposed is still set, so later
                    // Ecm access throws ObjectDisposedException.
                    ClientLogger.Error(e);
                }

                _disposed = true;
	        }
	    }
    }
}
