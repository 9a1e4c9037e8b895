using System;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Agilent.CyvaVik.Storage;
using EcmMembershipManager = Agilent.CyvaVik.Security.EcmMembershipManager;
using WindowsMembershipManager = Agilent.CyvaVik.Security.WindowsMembershipManager;

namespace Agilent.CyvaVik.Administration.Service
{
	/// <summary>
	/// The authentication provider and the project storage of the server, as the administration
	/// service changes them for the caller of <paramref name="ticket"/>: the storage parameters are the
	/// entity service's section <see cref="StorageConfig"/>, the provider is the security service's.
	/// ECM storage goes with the ECM provider only, and the other storages with the other providers.
	/// </summary>
	public class AdministrationManagerImpl : IDisposable
	{
		private const string ManagePermission = "Security_Manage";

		private readonly UserTicket _ticket;
		private readonly EntityService _entityService;
		private SecurityService _securityService;

		public AdministrationManagerImpl(UserTicket ticket, EntityService entityService)
		{
			_ticket = ticket;
			_entityService = entityService;
		}

		private SecurityService CallerSecurity
		{
			get { return _securityService ?? (_securityService = new SecurityService(_ticket)); }
		}

		#region Storage

		public StorageParams GetStorageParameters()
		{
			StorageConfig section = ConfigsRegistry.GetConfig<EntityService>().GetSectionWithDefault(new StorageConfig());
			return new StorageParams(section.StorageParams);
		}

		/// <summary>
		/// The storage that <paramref name="provider"/> is going to use: the current one, or the one
		/// <paramref name="storageParamsString"/> describes; refused when the provider cannot use it,
		/// or when <see cref="ChangeStorage"/> would refuse it.
		/// </summary>
		public StorageParams LoadStorageParameters(AuthenticationProviderType provider, bool doNotChangeStorage, string storageParamsString)
		{
			StorageParams sp;
			if (doNotChangeStorage)
			{
				sp = GetStorageParameters();
				CheckStorageFitsProvider(provider, sp);
			}
			else
			{
				try
				{
					sp = new StorageParams(storageParamsString);
				}
				catch (ArgumentException)
				{
					throw new ArgumentException(Errors.MisformattedStoragePath);
				}
				CheckStorage(provider, sp);
			}
			return sp;
		}

		/// <summary>
		/// Makes <paramref name="sp"/> the storage, as <see cref="CheckStorage"/> allows.
		/// </summary>
		public void ChangeStorage(StorageParams sp)
		{
			CheckStorage(GetCurrentAuthProviderType(), sp);
			ConfigsRegistry.GetConfig<EntityService>().WriteSection(new StorageConfig { StorageParams = sp.ToString() });
		}

		/// <summary>
		/// Refuses <paramref name="sp"/> as the storage of <paramref name="provider"/>: another kind of storage
		/// only while there are no projects, within the same kind only a root that holds all projects where
		/// projects must lie under the root (not on local or network folders, as for the entity service's projects).
		/// </summary>
		private void CheckStorage(AuthenticationProviderType provider, StorageParams sp)
		{
			if (sp.StorageType == null)
				throw new ArgumentException(Errors.MisformattedStoragePath);
			CheckStorageFitsProvider(provider, sp);

			UnifiedPath newRoot = sp.UnifiedStoragePath;
			if (!string.IsNullOrEmpty(newRoot.AbsolutePath) && !RepositoryFactory.GetPathHelper(sp.StorageType).IsPathValid(newRoot))
				throw new ArgumentException(Errors.StoragePathDoesNotMatchParams);

			if (GetStorageParameters().StorageType != sp.StorageType)
			{
				if (_entityService.DoProjectsExist())
					throw new InvalidOperationException(Errors.AllProjectsMustBeDeleted);
			}
			else if (sp.StorageType != StorageTypes.LocalFile && sp.StorageType != StorageTypes.NetworkShare
				&& !_entityService.CheckIfProjectsUnderRoot(newRoot.ToInternalPath()))
			{
				throw new InvalidOperationException(Errors.ProjectsAreNotUnderStoragePath);
			}
		}

		private static void CheckStorageFitsProvider(AuthenticationProviderType provider, StorageParams sp)
		{
			bool ecmStorage = sp.StorageType == StorageTypes.Ecm;
			if (provider == AuthenticationProviderType.ECM && !ecmStorage)
				throw new InvalidOperationException(Errors.ECMProviderSupportsOnlyECMStorage);
			if (provider != AuthenticationProviderType.ECM && ecmStorage)
				throw new InvalidOperationException(Errors.AuthProviderDoesNotSupportECMStorage);
		}

		#endregion

		#region Authentication

		public AuthenticationProviderType GetCurrentAuthProviderType()
		{
			return SecurityService.CurrentProviderType;
		}

		/// <summary>The caller must be allowed to manage the security of the site.</summary>
		public void CheckPermissions()
		{
			var site = _entityService.ReadSite();
			if (!_entityService.DoesUserHavePermissions(site.Reference, ManagePermission))
				throw new AuthorizationException(String.Format(Errors.YouNeedPermission, ManagePermission));
		}

		/// <summary>Everybody is going to act as the caller.</summary>
		public void ActivateNoSecurityProvider()
		{
			string userName = CallerSecurity.GetMappedUserByRef(_ticket.User).Name;
			SecurityService.ActivateProvider(AuthenticationProviderType.NoSecurity, userName, null, null);
		}

		public void ActivateDbProvider(InternalAuthParams authParams)
		{
			SecurityService.ActivateProvider(AuthenticationProviderType.Internal, authParams.UserName, null, authParams.Password);
			if (string.IsNullOrEmpty(authParams.FullName))
				return;

			User admin = CallerSecurity.GetUserByName(authParams.UserName);
			admin.FullName = authParams.FullName;
			CallerSecurity.UpdateUser(admin);
		}

		public void ActivateEcmProvider(EcmParams authParams, string adminName, string adminDomain)
		{
			new DBConfigSource().WriteSection(new EcmMembershipManager.EcmMembershipConfiguration
			{
				EcmServerUrl = authParams.EcmServerUrl,
				Account = authParams.Account
			});
			SecurityService.ActivateProvider(AuthenticationProviderType.ECM, adminName, adminDomain, null,
				new EcmMembershipManager.MembershipManager(authParams.EcmServerUrl, authParams.UserName, authParams.Password, authParams.Account, authParams.Domain));
		}

		public void ActivateWinDomainProvider(WindowsDomainParams authParams, string adminName, string adminDomain)
		{
			new DBConfigSource().WriteSection(new WindowsMembershipManager.WinMembershipManagerConfig
			{
				Domain = authParams.Domain,
				UserName = authParams.UserName,
				ObsfuscatedPassword = PasswordObfuscator.Obfuscate(authParams.Password)
			});
			SecurityService.ActivateProvider(AuthenticationProviderType.WindowsDomain, adminName, adminDomain, null);
		}

		public void ActivateWinLocalProvider(string adminName)
		{
			SecurityService.ActivateProvider(AuthenticationProviderType.WindowsLocal, adminName, null, null);
		}

		/// <summary>
		/// The configuration of a new server: no sign-in, everybody acts as <paramref name="defaultUserName"/>,
		/// who may do everything.
		/// </summary>
		public static void SetupInitialEmptySecurityConfiguration(string defaultUserName)
		{
			SecurityService.SetupInitialEmptySecurityConfiguration(defaultUserName);
		}

		#endregion

		public void Dispose()
		{
			if (_securityService != null)
			{
				_securityService.Dispose();
				_securityService = null;
			}
		}
	}
}
