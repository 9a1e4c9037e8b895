/*
 * Exposes the administration operations of one WCF service endpoint by passing each call on to a
 * dedicated manager for activity-log settings, notification settings, authentication provider and
 * storage, user security policy, or licensing. Because the service is per-call, every request
 * builds a fresh instance. Its constructor creates one EntityService and hands it to both the
 * authentication-and-storage manager and the licensing manager, so those two share it for that
 * request. Argument checks happen here before forwarding, while the managers do the permission
 * checks and the actual work. Dispose releases only the authentication-and-storage manager.
 */
using System;
using System.ServiceModel;

using Agilent.CyvaVik.ActivityLog.Service;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Communication;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;

namespace Agilent.CyvaVik.Administration.Service
{
	/// <summary>
	/// PerCall makes WCF construct a new instance for each operation and call Dispose when it ends,
	/// since the class implements IDisposable. No field state survives between calls, and the user
	/// ticket is read again for every request.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
	[AuthorizationBehavior]
	public class AdministrationService : IAdministrationService, IAuthenticationAndStorageManager, IActivityLogSettingsManager, 
        INotificationsSettingsManager, IUserSecurityPolicyManager, ILicensingManager, IDisposable
	{
		#region Underlying services

		readonly ActivityLogSettingsManager _logManager;
	    readonly NotificationsSettingsManager _notificationManager;
	    /// <summary>
	    /// Not readonly because Dispose sets it to null after disposing it.
	    /// </summary>
	    AuthenticationAndStorageManager _authAndStorageManager;
	    readonly LicensingManager _licensingManager;
       
	    #endregion

		#region Construction and disposal

		public AdministrationService()
		{
			// Created once per request and passed to two managers, so the
			// authentication-and-storage manager and the licensing manager work through the same
			// entity service.
			var entityService = new EntityService();

			_logManager = new ActivityLogSettingsManager();
            _notificationManager = new NotificationsSettingsManager();
		    // The ticket is taken from TrustedConnection at construction time and stays fixed for
		    // this instance, that is, for one request.
		    _authAndStorageManager = new AuthenticationAndStorageManager(TrustedConnection.CurrentUserTicket, entityService);
            _licensingManager = new LicensingManager(entityService);
		}

		#endregion

		#region IActivityLogSettingsManager Members

		public ActivityLogSettings ReadActivityLogSettings()
		{
			return _logManager.ReadActivityLogSettings();
		}

		public void WriteActivityLogSettings(ActivityLogSettings settings)
		{
			_logManager.WriteActivityLogSettings(settings);
        }

	    #endregion

        #region INotificationsSettingsManager Members

        public Agilent.CyvaVik.Administration.Data.NotificationsSettings ReadNotificationsSettings()
        {
            return _notificationManager.ReadNotificationsSettings();
        }

        public void WriteNotificationsSettings(NotificationsSettings settings)
        {
            _notificationManager.WriteNotificationsSettings(settings);
        }

        public void SendTestEmailNotification(string subject, string message, string address)
        {
            _notificationManager.SendTestEmailNotification(subject, message, address);
        }

        public void SendTestEmailNotificationWithNewSettings(NotificationsSettings settings, string subject, string message, string address)
        {
            _notificationManager.SendTestEmailNotificationWithNewSettings(settings, subject, message, address);
        }

	    #endregion

		#region IAuthenticationAndStorageManager Members

		public UnifiedPath GetStoragePath()
		{
			return _authAndStorageManager.GetStoragePath();
		}

		public AuthenticationProviderType GetCurrentAuthProviderType()
		{
			return _authAndStorageManager.GetCurrentAuthProviderType();
		}

		public void ChangeStoragePath(UnifiedPath storagePath)
		{
		    // The manager reads AbsolutePath and StorageType from this object, so null is rejected
		    // here with a named argument instead.
		    if (storagePath == null) throw new ArgumentNullException("storagePath");

			_authAndStorageManager.ChangeStoragePath(storagePath);
		}

        public void ChangeStorage(string storageParamsString)
        {
            if (storageParamsString == null) throw new ArgumentNullException("storageParamsString");

            _authAndStorageManager.ChangeStorage(storageParamsString);
        }

		/// <summary>
		/// No argument checks are made here, so a null storageParamsString is passed on and its
		/// handling is left to the manager.
		/// </summary>
		public void ActivateNoSecurityProvider(bool doNotChangeStorage, string storageParamsString)
		{
			_authAndStorageManager.ActivateNoSecurityProvider(doNotChangeStorage, storageParamsString);
		}

        public void ActivateDbProvider(InternalAuthParams authParams, bool doNotChangeStorage, string storageParamsString)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");

            _authAndStorageManager.ActivateDbProvider(authParams, doNotChangeStorage, storageParamsString);
		}

		public void ActivateEcmProvider(EcmParams authParams, string adminName, string adminDomain, 
            bool doNotChangeStorage, string storageParamsString)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");
		    // IsNullOrEmpty means an empty admin name is also reported as ArgumentNullException.
		    // adminDomain is not checked and may be null or empty.
		    if (string.IsNullOrEmpty(adminName)) throw new ArgumentNullException("adminName");

            _authAndStorageManager.ActivateEcmProvider(authParams, adminName, adminDomain, doNotChangeStorage, storageParamsString);
		}

		public bool CheckEcmParameters(EcmParams authParams)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");

            return _authAndStorageManager.CheckEcmParameters(authParams);
		}

		public string[] GetEcmDomains(EcmParams authParams)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");

			return _authAndStorageManager.GetEcmDomains(authParams);
		}

		public User[] SearchEcmUsers(EcmParams authParams, string nameBegining, string domain)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");
		    // Only a null prefix is rejected, so an empty nameBegining reaches the search. The
		    // domain, however, must be non-empty.
		    if (nameBegining == null) throw new ArgumentNullException("nameBegining");
		    if (string.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");

		    return _authAndStorageManager.SearchEcmUsers(authParams, nameBegining, domain);
		}

		public void ActivateWinDomainProvider(WindowsDomainParams authParams, string adminName, string adminDomain, 
            bool doNotChangeStorage, string storageParamsString)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");
		    if (string.IsNullOrEmpty(adminName)) throw new ArgumentNullException("adminName");

            _authAndStorageManager.ActivateWinDomainProvider(authParams, adminName, adminDomain, doNotChangeStorage, storageParamsString);
		}

		public bool CheckWinDomainParameters(WindowsDomainParams authParams)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");

            return _authAndStorageManager.CheckWinDomainParameters(authParams);
        }

		public string[] GetWinDomains(WindowsDomainParams authParams)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");

		    return _authAndStorageManager.GetWinDomains(authParams);
        }

		public User[] SearchWinDomainUsers(WindowsDomainParams authParams, string nameBegining, string domain)
		{
		    if (authParams == null) throw new ArgumentNullException("authParams");
		    if (nameBegining == null) throw new ArgumentNullException("nameBegining");
		    if (string.IsNullOrEmpty(domain)) throw new ArgumentNullException("domain");

		    return _authAndStorageManager.SearchWinDomainUsers(authParams, nameBegining, domain);
        }

		public void ActivateWinLocalProvider(string adminName, bool doNotChangeStorage, string storageParamsString)
		{
		    // Same rule as the other activations: an empty or null admin name throws
		    // ArgumentNullException before any permission check in the manager.
		    if (string.IsNullOrEmpty(adminName)) throw new ArgumentNullException("adminName");

            _authAndStorageManager.ActivateWinLocalProvider(adminName, doNotChangeStorage, storageParamsString);
		}

		public User[] SearchWinLocalUsers(string nameBegining)
		{
		    // An empty prefix is allowed through to the local-machine search; only null is
		    // rejected.
		    if (nameBegining == null) throw new ArgumentNullException("nameBegining");

		    return _authAndStorageManager.SearchWinLocalUsers(nameBegining);
        }

	    #endregion

		#region IUserSecurityPolicyManager Members

        /// <summary>
        /// This is the only member here marked AllowAnonymous; every other operation carries just
        /// the class-level AuthorizationBehavior.
        /// </summary>
        [AllowAnonymous]
        public UserSecurityPolicy GetUserSecurityPolicy()
        {
            // A new SecurityService is created per call instead of using a field, so the policy
            // members do not use the constructor's entity service or ticket.
            var securityService = new SecurityService();
            return securityService.GetUserSecurityPolicy();
        }

        public void SetUserSecurityPolicy(UserSecurityPolicy policy)
        {
            var securityService = new SecurityService();
            securityService.SetUserSecurityPolicy(policy);
        }

        #endregion

        #region ILicensingManager Members

        /// <summary>
        /// Reads the installation info directly from ServiceConfig instead of going through the
        /// licensing manager, and takes no arguments.
        /// </summary>
        public ServerSystemType GetServerSystemType()
        {
            CyvaVik.ServiceConfig.Product info = CyvaVik.ServiceConfig.GetInstallationInfo();
            return info.Type;
        }

        public void SetLicenseServer(string licenseServer)
        {
            // An empty server string is rejected with ArgumentNullException before the licensing
            // manager checks permissions.
            if (string.IsNullOrEmpty(licenseServer)) throw new ArgumentNullException("licenseServer");

            _licensingManager.SetLicenseServer(licenseServer);
        }

        public string GetLicenseServer()
        {
            return _licensingManager.GetLicenseServer();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only _authAndStorageManager is disposed here. The null check and reset make a second
        /// Dispose call a no-op.
        /// </summary>
        public void Dispose()
        {
            if (_authAndStorageManager != null)
            {
                _authAndStorageManager.Dispose();
                _authAndStorageManager = null;
            }
        }

        #endregion
    }
}
