/*
 * Guards attachment operations on stored data records. Each public method first loads the record's
 * info through ReadDataObject, which turns a missing record into EntityNotFoundException. It then
 * checks the view or edit permission of the record's type, and only after that calls the data
 * object service. Reads, listing and existence checks need view rights, while writes and deletes
 * need edit rights.
 */
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.Security.Data;
using System;
using System.Linq;
using DataObjectServices = Agilent.CyvaVik.DataObjects;
using DataObjectNotFoundException = Agilent.CyvaVik.DataObjects.DataObjectNotFoundException;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class AttachmentManager : BaseEntityManager, IAttachmentManager
    {
        public AttachmentManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            : base(services, doConverter, permissions)
        { }
        
        public void WriteAttachment(DataObjectRef objRef, string name, Attachment value)
        {
            var info = ReadDataObject(objRef);
            CheckWritePermissions(info);
            
			// The caller's raw attachment is stamped with the target record and name before
			// writing, so any reference or name it already carried is replaced.
			var rawAttachment = value.RawAttachment;
            rawAttachment.ObjectReference = objRef;
            rawAttachment.Name = name;
            Services.DataObjectService.WriteAttachment(value.RawAttachment);
        }

        public Attachment ReadAttachment(DataObjectRef objRef, string name, bool throwIfNotFound)
        {
            var info = ReadDataObject(objRef);
            CheckReadPermissions(info);

            // throwIfNotFound only governs misses raised by the attachment read itself; a record
            // missing at the earlier ReadDataObject call always throws EntityNotFoundException.
            try
            {
                return new Attachment(Services.DataObjectService.ReadAttachment(objRef, name));
            }
            catch (DataObjectNotFoundException e)
            {
                if (throwIfNotFound)
                    throw new EntityNotFoundException(e);
            }
            catch (DataObjectServices.AttachmentNotFoundException e)
            {
                if (throwIfNotFound)
                    throw new AttachmentNotFoundException(e);
            }

            // Reached only when a not-found exception was caught and throwIfNotFound is false.
            return null;
        }

        public void DeleteAttachment(DataObjectRef objRef, string name)
        {
            var info = ReadDataObject(objRef);
            CheckWritePermissions(info);

            try
            {
                Services.DataObjectService.DeleteAttachment(objRef, name);
            }
            catch (DataObjectNotFoundException e)
            {
                // Only a missing record is translated here; other exceptions from the delete pass
                // through unchanged.
                throw new EntityNotFoundException(e);
            }
        }

        public bool DoesAttachmentExist(DataObjectRef objRef, string name)
        {
            // Goes through GetAttachmentNames, so it needs view permission and throws for a
            // missing record; the name match uses case-sensitive ordinal string equality.
            return this.GetAttachmentNames(objRef).Contains(name);
        }

        public string[] GetAttachmentNames(DataObjectRef objRef)
        {
            var info = ReadDataObject(objRef);
            CheckReadPermissions(info);

            return Services.DataObjectService.GetAttachments(objRef);
        }

        #region Permission Support
        /// <summary>
        /// Edit and view rights are looked up per record type by its TypeAlternateId, then checked
        /// for this specific record.
        /// </summary>
        private void CheckWritePermissions(DataObjectInfo doEntity)
        {
            // Check the entity type's edit permission.
            Permission editInfo = DoConverter.TypeLookup.GetEditPermission(doEntity.TypeAlternateId);
            AuthManager.CheckPermissions(doEntity, editInfo);
        }

        private void CheckReadPermissions(DataObjectInfo doEntity)
        {
            // Check the entity type's view permission.
            Permission viewInfo = DoConverter.TypeLookup.GetViewPermission(doEntity.TypeAlternateId);
            AuthManager.CheckPermissions(doEntity, viewInfo);
        }

        /// <summary>
        /// Shared first step of every public method; the returned info supplies the TypeAlternateId
        /// that the permission checks need.
        /// </summary>
        private DataObjectInfo ReadDataObject(DataObjectRef objRef)
        {
            try
            {
                return Services.DataObjectService.GetDataObjectInfoByRef(objRef);
            }
            catch (DataObjectNotFoundException e)
            {
                throw new EntityNotFoundException(e);
            }
        }
        #endregion
    }
}
