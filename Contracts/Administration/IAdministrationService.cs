/*
 * Declares the WCF contracts of the administration service. Five manager interfaces, each a
 * ServiceContract, cover the authentication provider and project storage, the activity log
 * settings, the notification mail settings, the user security policy and the licence server.
 * IAdministrationService inherits all five, so one contract carries every one of their operations
 * plus GetServerSystemType. For the ECM and Windows domain providers, the Check, Get and Search
 * operations take the same parameter object as the matching Activate operation.
 */
using System.ServiceModel;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Administration
{
    /// <summary>
    /// The authentication provider of the server and the storage of its projects.
    /// </summary>
    [ServiceContract]
    public interface IAuthenticationAndStorageManager
    {
        [OperationContract]
        UnifiedPath GetStoragePath();

        [OperationContract]
        AuthenticationProviderType GetCurrentAuthProviderType();

        [OperationContract]
        void ChangeStoragePath(UnifiedPath storagePath);

        /// <summary>Changes the storage to the one that the storage parameters in their string form name.</summary>
        [OperationContract]
        void ChangeStorage(string storageParamsString);

        /// <summary>
        /// Every Activate operation ends with the same pair: the doNotChangeStorage flag and a
        /// storage parameter string, named like the one that ChangeStorage takes.
        /// </summary>
        [OperationContract]
        void ActivateNoSecurityProvider(bool doNotChangeStorage, string storageParamsString);

        [OperationContract]
        void ActivateDbProvider(InternalAuthParams authParams, bool doNotChangeStorage, string storageParamsString);

        /// <summary>
        /// The ECM and Windows domain providers name the first administrator by account and domain.
        /// The Windows local provider names it by account alone, and the internal provider gives
        /// InternalAuthParams instead.
        /// </summary>
        [OperationContract]
        void ActivateEcmProvider(EcmParams authParams, string adminName, string adminDomain, bool doNotChangeStorage, string storageParamsString);

        [OperationContract]
        bool CheckEcmParameters(EcmParams authParams);

        [OperationContract]
        string[] GetEcmDomains(EcmParams authParams);

        /// <summary>
        /// CheckEcmParameters, GetEcmDomains and this search each take EcmParams in the call
        /// itself.
        /// </summary>
        [OperationContract]
        User[] SearchEcmUsers(EcmParams authParams, string nameBegining, string domain);

        [OperationContract]
        void ActivateWinDomainProvider(WindowsDomainParams authParams, string adminName, string adminDomain, bool doNotChangeStorage, string storageParamsString);

        /// <summary>
        /// These three operations mirror the ECM trio above, each taking WindowsDomainParams.
        /// </summary>
        [OperationContract]
        bool CheckWinDomainParameters(WindowsDomainParams authParams);

        [OperationContract]
        string[] GetWinDomains(WindowsDomainParams authParams);

        [OperationContract]
        User[] SearchWinDomainUsers(WindowsDomainParams authParams, string nameBegining, string domain);

        /// <summary>
        /// The local provider takes no parameter object, and its search takes no domain.
        /// </summary>
        [OperationContract]
        void ActivateWinLocalProvider(string adminName, bool doNotChangeStorage, string storageParamsString);

        [OperationContract]
        User[] SearchWinLocalUsers(string nameBegining);
    }

    [ServiceContract]
    public interface IActivityLogSettingsManager
    {
        [OperationContract]
        ActivityLogSettings ReadActivityLogSettings();

        [OperationContract]
        void WriteActivityLogSettings(ActivityLogSettings settings);
    }

    [ServiceContract]
    public interface INotificationsSettingsManager
    {
        /// <summary>The settings without the password.</summary>
        [OperationContract]
        NotificationsSettings ReadNotificationsSettings();

        /// <summary>An empty password keeps the one that is set.</summary>
        [OperationContract]
        void WriteNotificationsSettings(NotificationsSettings settings);

        [OperationContract]
        void SendTestEmailNotification(string subject, string message, string address);

        /// <summary>
        /// Unlike SendTestEmailNotification, this operation takes the settings to send with as part
        /// of the call.
        /// </summary>
        [OperationContract]
        void SendTestEmailNotificationWithNewSettings(NotificationsSettings settings, string subject, string message, string address);
    }

    [ServiceContract]
    public interface IUserSecurityPolicyManager
    {
        [OperationContract]
        UserSecurityPolicy GetUserSecurityPolicy();

        [OperationContract]
        void SetUserSecurityPolicy(UserSecurityPolicy policy);
    }

    [ServiceContract]
    public interface ILicensingManager
    {
        [OperationContract]
        void SetLicenseServer(string licenseServer);

        [OperationContract]
        string GetLicenseServer();
    }

    /// <summary>
    /// The administration service ("Administration").
    /// </summary>
    [ServiceContract]
    public interface IAdministrationService : IAuthenticationAndStorageManager, IActivityLogSettingsManager,
        INotificationsSettingsManager, IUserSecurityPolicyManager, ILicensingManager
    {
        /// <summary>
        /// Returns Workstation or Server, the two values that ServerSystemType lists.
        /// </summary>
        [OperationContract]
        ServerSystemType GetServerSystemType();
    }
}
