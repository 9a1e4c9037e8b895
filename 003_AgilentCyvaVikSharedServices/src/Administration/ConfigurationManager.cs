using System;
using System.Linq;
using Agilent.CyvaVik.Administration;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Security.Data;
using Ag = Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.SharedServices.Administration
{
    /// <summary>
    /// The system configuration of the server that a connection is open to: what it is installed
    /// as, its authentication provider and its storage; and the checks and searches of the
    /// directories that a provider may be set up on.
    /// </summary>
    public class ConfigurationManager
    {
        private readonly Connection _connection;

        public ConfigurationManager(Connection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _connection = connection;
        }

        public ServerSystemType GetServerSystemType()
        {
            return Call(s => s.GetServerSystemType());
        }

        public AuthenticationProviderType GetCurrentAuthProviderType()
        {
            return Call(s => s.GetCurrentAuthProviderType());
        }

        public Ag.UnifiedPath GetStoragePath()
        {
            return Call(s => s.GetStoragePath()).ToExternalPath();
        }

        public void ChangeStorage(Ag.StorageParams storageParams)
        {
            Call(s => { s.ChangeStorage(storageParams.ToString()); return true; });
        }

        /// <summary>
        /// Makes <paramref name="provider"/> the active one; the storage stays, or with
        /// <paramref name="changeStorage"/> is set anew from the connection's storage parameters.
        /// </summary>
        public void ChangeAuthenticationProvider(AuthenticationProviderDescription provider, bool changeStorage)
        {
            string storageParams = changeStorage ? _connection.Storage.Params.ToString() : null;
            Call(s => { provider.Activate(s, !changeStorage, storageParams); return true; });
        }

        /// <summary>
        /// Makes <paramref name="provider"/> the active one and the storage the one at <paramref name="storagePath"/>.
        /// </summary>
        public void ChangeConfiguration(AuthenticationProviderDescription provider, Ag.UnifiedPath storagePath)
        {
            var storageParams = new Ag.StorageParams { StorageType = storagePath.StorageType, StoragePath = storagePath.AbsolutePath };
            Call(s => { provider.Activate(s, false, storageParams.ToString()); return true; });
        }

        public bool CheckEcmParameters(AgilentECMParameters parameters)
        {
            return Call(s => s.CheckEcmParameters(parameters.ToData()));
        }

        public string[] GetEcmDomains(AgilentECMParameters parameters)
        {
            return Call(s => s.GetEcmDomains(parameters.ToData()));
        }

        public UserInfo[] SearchEcmUsers(AgilentECMParameters parameters, string nameBeginning, string domain)
        {
            return ToUserInfos(Call(s => s.SearchEcmUsers(parameters.ToData(), nameBeginning, domain)));
        }

        public bool CheckWinDomainParameters(WindowsAuthParameters parameters)
        {
            return Call(s => s.CheckWinDomainParameters(parameters.ToData()));
        }

        public string[] GetWinDomains(WindowsAuthParameters parameters)
        {
            return Call(s => s.GetWinDomains(parameters.ToData()));
        }

        public UserInfo[] SearchWinDomainUsers(WindowsAuthParameters parameters, string nameBeginning, string domain)
        {
            return ToUserInfos(Call(s => s.SearchWinDomainUsers(parameters.ToData(), nameBeginning, domain)));
        }

        public UserInfo[] SearchWinLocalUsers(string nameBeginning)
        {
            return ToUserInfos(Call(s => s.SearchWinLocalUsers(nameBeginning)));
        }

        private static UserInfo[] ToUserInfos(User[] users)
        {
            return users.Select(user => new UserInfo(user)).ToArray();
        }

        private T Call<T>(Func<IAdministrationService, T> call)
        {
            return AdministrationServiceExceptionHandlingProxy.Call(_connection, call);
        }
    }
}
