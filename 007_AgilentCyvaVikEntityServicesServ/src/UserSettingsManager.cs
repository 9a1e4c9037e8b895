/*
 * Manages per-user settings stored as named attachments on data records, keyed by record, setting
 * name and owner. Every public operation first loads the record's info, which turns a missing
 * record into EntityNotFoundException. It then checks the view permission for the record's type
 * and requires the session user to be the owner or a security admin. Only after these checks does
 * it call the data object service to write, read, list or delete attachments. Existence of a
 * setting is derived from the name list.
 */
using System;
using System.Linq;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.UserSettings;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class UserSettingsManager : BaseEntityManager, IUserSettingsManager
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public UserSettingsManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            : base(services, doConverter, permissions) { }

        #endregion
        /// <summary>
        /// Returns true only for a non-empty current user who equals the owner or is a security
        /// admin; an empty session user is always refused, even when the owner is empty too.
        /// </summary>
        private bool CanAccessUserSettings(UserRef owner)
        {
            UserRef currentUser = Services.Session.CurrentUserRef;
            if (!UserRef.IsNullOrEmpty(currentUser))
            {
                if (currentUser.Equals(owner))
                    return true;
                if (Services.SecurityService.IsItSecurityAdmin(currentUser))
                    return true;
            }
            return false;
        }
        public void WriteUserSettings(UserRef owner, DataObjectRef objRef, string name, Attachment value)
        {
            DataObjectInfo doInfo = ReadDataObject(objRef);
            //Security model here requires that you can following things:
            //1) read the data object
            //2) are a security admin OR are the owner
            CheckReadPermissions(doInfo);
            if (!CanAccessUserSettings(owner))
                throw new AuthorizationException("You cannot write user settings for another user.");

            // The raw attachment is stamped with the record, name and owner from the arguments, so
            // any values it already carried for these are overwritten.
            Data.Attachment attach = value.RawAttachment;
            attach.ObjectReference = objRef;
            attach.Name = name;
            attach.Owner = owner;
            Services.DataObjectService.WriteAttachment(value.RawAttachment);
        }

        public Attachment ReadUserSettings(UserRef owner, DataObjectRef objRef, string name, bool throwIfNotFound)
        {
            DataObjectInfo doInfo = ReadDataObject(objRef);
            CheckReadPermissions(doInfo);
            if (!CanAccessUserSettings(owner))
                throw new AuthorizationException("You cannot read user settings of another user.");

            try
            {
                // Not-found errors are mapped by kind: a missing record becomes
                // EntityNotFoundException and a missing attachment becomes
                // UserSettingNotFoundException. When throwIfNotFound is false, both cases return
                // null instead.
                return new Attachment(Services.DataObjectService.ReadUserAttachment(objRef, name, owner));
            }
            catch (DataObjectNotFoundException d)
            {
                if (throwIfNotFound)
                    throw new EntityNotFoundException(d);
                return null;
            }

            catch (DataObjects.AttachmentNotFoundException e)
            {
                if (throwIfNotFound)
                    throw new UserSettingNotFoundException(e);
                return null;
            }
        }

        public void DeleteUserSettings(UserRef owner, DataObjectRef objRef, string name)
        {
            DataObjectInfo doInfo = ReadDataObject(objRef);
            CheckReadPermissions(doInfo);
            if(!CanAccessUserSettings(owner))
                throw new AuthorizationException("You cannot delete user settings of another user.");

            try
            {
                // Only a missing record is mapped here; any other exception from the delete,
                // including one for a missing attachment, passes through unchanged.
                Services.DataObjectService.DeleteUserAttachment(objRef, name, owner);
            }
            catch(DataObjectNotFoundException ex)
            {
                throw new EntityNotFoundException(ex);
            }
        }

        public bool DoesUserSettingsExist(UserRef owner, DataObjectRef objRef, string name)
        {
            // The name list is searched for an exact, case-sensitive match, so this check carries
            // all of GetUserSettingsNames' permission checks and exceptions.
            return GetUserSettingsNames(owner, objRef).Contains(name);
        }

        public string[] GetUserSettingsNames(UserRef owner, DataObjectRef objRef)
        {
            DataObjectInfo doInfo = ReadDataObject(objRef);
            CheckReadPermissions(doInfo);

            if (!CanAccessUserSettings(owner))
                throw new AuthorizationException("You cannot read names of user settings of another user.");

            return Services.DataObjectService.GetUserAttachments(objRef, owner);
        }


        private void CheckReadPermissions(DataObjectInfo doEntity)
        {
            // The view permission is looked up by the record's type alternate id, so each record
            // type can require its own permission.
            Permission viewPerm = DoConverter.TypeLookup.GetViewPermission(doEntity.TypeAlternateId);
            AuthManager.CheckPermissions(doEntity, viewPerm);
        }

        private DataObjectInfo ReadDataObject(DataObjectRef objRef)
        {
            try
            {
                // The service's not-found exception is wrapped as EntityNotFoundException, which
                // keeps the same not-found behaviour across every operation.
                return Services.DataObjectService.GetDataObjectInfoByRef(objRef);
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new EntityNotFoundException(ex);
            }
        }
        private void LogAttachmentActivity(DataObjectInfo doEntity, string name, string messageFormat, UserRef owner)
        {
            // Builds two log messages: the type's update message filled with the record name, and
            // messageFormat filled with the setting name as {0} and the owner as {1}. The entry is
            // logged against the record's reference under the type's log subsystem.
            IEntityLogMessages msgs = DoConverter.TypeLookup.GetActivityLogMessages(doEntity.TypeAlternateId);
            string msg1 = string.Format(msgs.UpdateMsg, doEntity.Name);
            string msg2 = string.Format(messageFormat, name, owner);
            LogWriter.LogEvent(doEntity.Reference, msgs.LogSubsystem, msg1, msg2);
        }


    }
}
