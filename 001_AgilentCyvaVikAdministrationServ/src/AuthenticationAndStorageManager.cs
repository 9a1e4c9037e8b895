/*
 * Carries out authentication-provider and storage changes by delegating to an
 * AdministrationManagerImpl created for one user ticket. It answers credential checks, domain
 * lists and user searches by building short-lived membership managers from the parameters passed
 * in. Every Activate method follows the same order: check permissions, load the storage parameters
 * for the target provider type, switch the provider, then change storage unless doNotChangeStorage
 * is true. The two storage-change methods check permissions and then change storage. The Check,
 * Get and Search methods make no permission check and do not use the implementation object.
 */
using System;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.Storage;
using EcmMembershipManager = Agilent.CyvaVik.Security.EcmMembershipManager;
using WindowsMembershipManager = Agilent.CyvaVik.Security.WindowsMembershipManager;

namespace Agilent.CyvaVik.Administration.Service
{
	public class AuthenticationAndStorageManager : IAuthenticationAndStorageManager, IDisposable
	{
		#region Private fields
		/// <summary>
		/// Created in the constructor and set to null by Dispose. The instance must not be used
		/// after Dispose, because the provider, storage and permission members dereference it.
		/// </summary>
		AdministrationManagerImpl _implementation;
		#endregion

		#region Construction and disposal

		public AuthenticationAndStorageManager(UserTicket ticket, EntityService entityService)
		{
			_implementation = new AdministrationManagerImpl(ticket, entityService);
        }

		#endregion

		#region IAuthenticationAndStorageManager Members

		public EntityServices.UnifiedPath GetStoragePath()
		{
            // Two UnifiedPath types are involved: the stored parameters hold a
            // Storage.UnifiedPath, and ToInternalPath converts it to the EntityServices type the
            // interface returns.
            StorageParams sp = _implementation.GetStorageParameters();
            Storage.UnifiedPath path = sp.UnifiedStoragePath;
            return path.ToInternalPath();
        }

        public AuthenticationProviderType GetCurrentAuthProviderType()
        {
            return _implementation.GetCurrentAuthProviderType();
        }

		/// <summary>
		/// Works in the reverse direction of GetStoragePath, building StorageParams from the path's
		/// absolute path and its storage type mapped to the external enum.
		/// </summary>
		public void ChangeStoragePath(EntityServices.UnifiedPath storagePath)
		{
		    // Check permissions
		    _implementation.CheckPermissions();

            // Change storage.
            StorageParams sp = new StorageParams {StoragePath = storagePath.AbsolutePath, StorageType = storagePath.StorageType.ToExternalStorageType()};
            _implementation.ChangeStorage(sp);
		}

        /// <summary>
        /// The string is parsed by the StorageParams constructor, so a malformed string fails after
        /// the permission check and before any change is made.
        /// </summary>
        public void ChangeStorage(string storageParamsString)
        {
            // Check permissions
            _implementation.CheckPermissions();

            // Change storage.
            StorageParams sp = new StorageParams(storageParamsString);
            _implementation.ChangeStorage(sp);
        }

	    /// <summary>
	    /// Because the parameters are loaded before the provider is switched, a failure while
	    /// loading leaves the current provider active. A failure in ChangeStorage after activation
	    /// is not undone by this method. With doNotChangeStorage true, the loaded parameters are
	    /// never applied.
	    /// </summary>
	    public void ActivateNoSecurityProvider(bool doNotChangeStorage, string storageParamsString)
		{
		    // Check permissions
		    _implementation.CheckPermissions();

            // Ensure the new provider really gets to use new storage also.
            StorageParams sp = _implementation.LoadStorageParameters(AuthenticationProviderType.NoSecurity,
                doNotChangeStorage, storageParamsString);

		    // Change authentication.
            _implementation.ActivateNoSecurityProvider();

            // Change storage.
            if (!doNotChangeStorage) _implementation.ChangeStorage(sp);
		}

        public void ActivateDbProvider(InternalAuthParams authParams, bool doNotChangeStorage, string storageParamsString)
		{
            // Check permissions
            _implementation.CheckPermissions();

            // Ensure the new provider really gets to use new storage also.
            StorageParams sp = _implementation.LoadStorageParameters(AuthenticationProviderType.Internal,
                doNotChangeStorage, storageParamsString);

            // Change authentication.
		    _implementation.ActivateDbProvider(authParams);

            // Change storage.
            if (!doNotChangeStorage) _implementation.ChangeStorage(sp);
        }

	    /// <summary>
	    /// Same order as the other Activate methods. When storage does change, the ECM server URL,
	    /// the account and a fixed ApplicationID are first written into the loaded parameters, so
	    /// the storage parameters carry the same server and account as the provider.
	    /// </summary>
	    public void ActivateEcmProvider(EcmParams authParams, string adminName, string adminDomain,
            bool doNotChangeStorage, string storageParamsString)
		{
            // Check permissions
            _implementation.CheckPermissions();

            // Ensure the new provider really gets to use new storage also.
            StorageParams sp = _implementation.LoadStorageParameters(AuthenticationProviderType.ECM,
                doNotChangeStorage, storageParamsString);

            // Change authentication.
            _implementation.ActivateEcmProvider(authParams, adminName, adminDomain);

            // Change storage.
            if (!doNotChangeStorage)
            {
                sp["ServerName"] = authParams.EcmServerUrl;
                sp["AccountName"] = authParams.Account;
                sp["ApplicationID"] = "SS";
                _implementation.ChangeStorage(sp);
            }
		}

		/// <summary>
		/// Returns true only when ValidateUser reports Valid; any other result yields false. Any
		/// exception from constructing the manager, validating or disposing also yields false, so
		/// callers cannot tell a rejected login from an unreachable server.
		/// </summary>
		public bool CheckEcmParameters(EcmParams authParams)
		{
		    try
		    {
                // This constructor takes only the server URL and account; the user's credentials
                // are supplied to ValidateUser instead.
                using (IMembershipManager mm = new EcmMembershipManager.MembershipManager(
                    authParams.EcmServerUrl, authParams.Account))
                {
                    UserValidationResult valid = mm.ValidateUser(authParams.UserName, authParams.Domain, authParams.Password);
                    return valid == UserValidationResult.Valid;
                }
		    }
            catch
            {
                return false;
            }
		}

		/// <summary>
		/// Unlike CheckEcmParameters, the manager is built with the full credentials and exceptions
		/// are not caught, so connection or login failures reach the caller.
		/// </summary>
		public string[] GetEcmDomains(EcmParams authParams)
		{
            using (IMembershipManager mm = new EcmMembershipManager.MembershipManager(authParams.EcmServerUrl,
                authParams.UserName, authParams.Password, authParams.Account, authParams.Domain))
		    {
                return mm.GetAllAvailableDomains();
		    }
        }

		/// <summary>
		/// Uses the same credential-bearing constructor as GetEcmDomains. When called through
		/// AdministrationService, the prefix is non-null and the domain non-empty.
		/// </summary>
		public User[] SearchEcmUsers(EcmParams authParams, string nameBegining, string domain)
		{
            using (IMembershipManager mm = new EcmMembershipManager.MembershipManager(authParams.EcmServerUrl,
                authParams.UserName, authParams.Password, authParams.Account, authParams.Domain))
            {
                return mm.SearchUsers(nameBegining, domain);
            }
		}

		public void ActivateWinDomainProvider(WindowsDomainParams authParams, string adminName, string adminDomain,
            bool doNotChangeStorage, string storageParamsString)
		{
            // Check permissions
            _implementation.CheckPermissions();

            // Ensure the new provider really gets to use new storage also.
            StorageParams sp = _implementation.LoadStorageParameters(AuthenticationProviderType.WindowsDomain,
                doNotChangeStorage, storageParamsString);

            // Change authentication.
            _implementation.ActivateWinDomainProvider(authParams, adminName, adminDomain);

            // Change storage.
            if (!doNotChangeStorage) _implementation.ChangeStorage(sp);
        }

		public bool CheckWinDomainParameters(WindowsDomainParams authParams)
		{
            try
            {
                WindowsMembershipManager.WinMembershipManagerConfig config = new WindowsMembershipManager.WinMembershipManagerConfig
                {
                    Domain = authParams.Domain,
                    UserName = authParams.UserName,
                    ObsfuscatedPassword = PasswordObfuscator.Obfuscate(authParams.Password)
                };
                ObjectsConfigSource source = new ObjectsConfigSource();
                source.WriteSection(config);
                using (WindowsMembershipManager.MembershipManagerDomain mm = new WindowsMembershipManager.MembershipManagerDomain(source))
                {
                    mm.GetUserByName(authParams.UserName, authParams.Domain);
                    return true;
                }
            }
            catch
            {
                return false;
            }
		}

		/// <summary>
		/// Builds the same config as CheckWinDomainParameters, but exceptions propagate to the
		/// caller instead of becoming a return value.
		/// </summary>
		public string[] GetWinDomains(WindowsDomainParams authParams)
		{
            WindowsMembershipManager.WinMembershipManagerConfig config = new WindowsMembershipManager.WinMembershipManagerConfig
            {
                Domain = authParams.Domain,
                UserName = authParams.UserName,
                ObsfuscatedPassword = PasswordObfuscator.Obfuscate(authParams.Password)
            };
            ObjectsConfigSource source = new ObjectsConfigSource();
		    source.WriteSection(config);
            using (WindowsMembershipManager.MembershipManagerDomain mm = new WindowsMembershipManager.MembershipManagerDomain(source))
            {
                return mm.GetAllAvailableDomains();
            }
        }

		/// <summary>
		/// This is the third copy of the same config construction, so a change to how the config is
		/// built must be repeated in the two methods above.
		/// </summary>
		public User[] SearchWinDomainUsers(WindowsDomainParams authParams, string nameBegining, string domain)
		{
            WindowsMembershipManager.WinMembershipManagerConfig config = new WindowsMembershipManager.WinMembershipManagerConfig
            {
                Domain = authParams.Domain,
                UserName = authParams.UserName,
                ObsfuscatedPassword = PasswordObfuscator.Obfuscate(authParams.Password)
            };
            ObjectsConfigSource source = new ObjectsConfigSource();
            source.WriteSection(config);
            using (WindowsMembershipManager.MembershipManagerDomain mm = new WindowsMembershipManager.MembershipManagerDomain(source))
            {
                return mm.SearchUsers(nameBegining, domain);
            }
        }

		/// <summary>
		/// Only the admin name is passed to the implementation; the local provider takes no domain
		/// or other authentication parameters.
		/// </summary>
		public void ActivateWinLocalProvider(string adminName, bool doNotChangeStorage, string storageParamsString)
		{
            // Check permissions
            _implementation.CheckPermissions();

            // Ensure the new provider really gets to use new storage also.
            StorageParams sp = _implementation.LoadStorageParameters(AuthenticationProviderType.WindowsLocal,
                doNotChangeStorage, storageParamsString);

            // Change authentication.
            _implementation.ActivateWinLocalProvider(adminName);

            // Change storage.
            if (!doNotChangeStorage) _implementation.ChangeStorage(sp);
		}

		/// <summary>
		/// Searches the local machine, so the domain argument is always String.Empty and no
		/// credentials are needed.
		/// </summary>
		public User[] SearchWinLocalUsers(string nameBegining)
		{
            using (WindowsMembershipManager.MembershipManagerMachine mm = new WindowsMembershipManager.MembershipManagerMachine())
            {
                return mm.SearchUsers(nameBegining, String.Empty);
            }
		}

        #endregion

        #region Initial security configuration
        /// <summary>
        /// Static, so it runs without an instance, a ticket or a permission check here, and goes
        /// straight to the implementation's static setup.
        /// </summary>
        public static void SetupInitialEmptySecurityConfiguration(string defaultUserName)
        {
            AdministrationManagerImpl.SetupInitialEmptySecurityConfiguration(defaultUserName);
        }

	    #endregion

        #region IDisposable Members

        /// <summary>
        /// Setting the field to null makes repeated Dispose calls harmless.
        /// </summary>
        public void Dispose()
        {
            if (_implementation != null)
            {
                _implementation.Dispose();
                _implementation = null;
            }
        }

        #endregion
	}
}
