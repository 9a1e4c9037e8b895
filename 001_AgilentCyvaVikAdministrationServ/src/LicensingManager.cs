/*
 * Stores and reads the license server string in database-backed configuration. Writes get a site
 * permission check and an activity-log entry. The EntityService from the constructor is used only
 * for the permission check.
 */
using System;
using Agilent.CyvaVik.ActivityLog.Data;
using Agilent.CyvaVik.ActivityLog.Service;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Administration.Service
{
    public class LicensingManager : ILicensingManager
    {
        private readonly EntityService _entityService;

        public LicensingManager(EntityService entityService)
        {
            _entityService = entityService;
        }

        #region ILicensingManager Members

        /// <summary>
        /// The permission check runs before anything is written, and the log entry is made only
        /// after WriteSection returns, so a failed write is not logged.
        /// </summary>
        public void SetLicenseServer(string licenseServer)
        {
            CheckPermissions();

            DBConfigSource configSource = new DBConfigSource();

            configSource.WriteSection(new LicensingSettings{LicenseServerString = licenseServer});

            LogLicenseServerChange(licenseServer);
        }


        /// <summary>
        /// Reads without any permission check, and returns an empty string when no licensing
        /// section has been stored.
        /// </summary>
        public string GetLicenseServer()
        {
            DBConfigSource configSource = new DBConfigSource();
            LicensingSettings licSetting;
            if (configSource.TryGetSection(out licSetting))
                return licSetting.LicenseServerString;

            return string.Empty;
        }

        #endregion


        #region Private Implementation

        /// <summary>
        /// Checks the Components_Manage permission against the site's reference. It throws
        /// AuthorizationException with the localized message formatted with that permission name.
        /// </summary>
        private void CheckPermissions()
        {
            var mySite = _entityService.ReadSite();
            var canManage = _entityService.DoesUserHavePermissions(mySite.Reference, "Components_Manage");
            if (!canManage)
            {
                throw new AuthorizationException(String.Format(Errors.YouNeedPermission, "Components_Manage"));
            }
        }

        private void LogLicenseServerChange(string licenseServer)
        {
            string logMessage = String.Format(Agilent.CyvaVik.Administration.Service.ActivityLogMessages.LicenseServerChanged, licenseServer);
            // The same formatted message is passed as both text arguments of the log event.
            new ActivityLogWriter().LogEvent(Subsystem.Administration,
                logMessage,
                logMessage);
        }

        #endregion
    }
}
