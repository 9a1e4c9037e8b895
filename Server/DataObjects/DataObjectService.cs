/*
 * Carries out record operations for one user by passing lambdas to DataObjectStore: Read for
 * queries and Change for anything that modifies records. Queries hand found records through Copy
 * or CopyInfo before returning them. Each change is checked before it is applied: updates compare
 * modification stamps, moves walk the new parent's ancestors, and deletes require no children.
 * Attachments are addressed by object, name and an owner id. The system and shared calls use 0 as
 * that id, while the user calls use the owner's id.
 */
using System;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Filters;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;
using Attachment = Agilent.CyvaVik.EntityServices.Data.Attachment;

namespace Agilent.CyvaVik.DataObjects.Service
{
    /// <summary>
    /// The record store as one user sees it: the changes it makes carry that user in their stamps.
    /// Every instance works on the one shared <see cref="DataObjectStore"/>.
    /// </summary>
    public class DataObjectService : IDataObjectService
    {
        /// <summary>
        /// The user this instance acts for. It may be null or empty, in which case the stamps get
        /// an empty name.
        /// </summary>
        private readonly UserRef _user;

        public DataObjectService(UserRef user)
        {
            _user = user;
        }

        /// <summary>The name that goes into the stamps: the signed-in name of the user, else its number.</summary>
        private string UserName
        {
            get
            {
                // The ticket's name is used only when the signed-in user is the one this instance
                // was made for. Otherwise the stamp gets the user's id as text, so id 42 gives
                // "42".
                var ticket = TrustedConnection.CurrentUserTicket;
                if (ticket != null && Equals(ticket.User, _user))
                    return ticket.UserDomainAndName;
                return UserRef.IsNullOrEmpty(_user) ? string.Empty : _user.Id.ToString();
            }
        }

        public DataObjectType[] GetAllDataObjectTypes()
        {
            return DataObjectStore.Read(d => d.Types.Select(t => new DataObjectType
            {
                Reference = t.Reference, AlternateId = t.AlternateId, Name = t.Name
            }).ToArray());
        }

        public DataObjectRef CreateDataObject(DataObject prototype)
        {
            if (prototype == null)
                throw new NullNotAllowedException("prototype");
            // The stamp name is read once here, from the calling context, and the store lambda
            // only uses the captured string.
            var user = UserName;
            return DataObjectStore.Change(d => DataObjectStore.Create(d, prototype, user));
        }

        public DataObject GetDataObjectByRef(DataObjectRef objRef)
        {
            return DataObjectStore.Read(d => DataObjectStore.Copy(DataObjectStore.Find(d, objRef)));
        }

        public DataObject[] GetDataObjectByRefBatch(DataObjectRef[] objRefs)
        {
            return DataObjectStore.Read(d => objRefs.Select(r => DataObjectStore.Copy(DataObjectStore.Find(d, r))).ToArray());
        }

        public DataObjectInfo GetDataObjectInfoByRef(DataObjectRef objRef)
        {
            return DataObjectStore.Read(d => DataObjectStore.CopyInfo(DataObjectStore.Find(d, objRef), new DataObjectInfo()));
        }

        public DataObjectInfo[] GetDataObjectInfoByRefBatch(DataObjectRef[] objRefs)
        {
            return DataObjectStore.Read(d => objRefs.Select(r => DataObjectStore.CopyInfo(DataObjectStore.Find(d, r), new DataObjectInfo())).ToArray());
        }

        public DataObjectRef[] GetDataObjectChildrenRefs(DataObjectRef parentRef, DataObjectTypeRef typeRef)
        {
            return DataObjectStore.Read(d =>
            {
                // Its result is discarded; the parent is looked up first, before Children lists
                // the parent's children and they are filtered by type.
                DataObjectStore.Find(d, parentRef);
                return DataObjectStore.Children(d, parentRef).Where(o => o.TypeRef.Equals(typeRef)).Select(o => o.Reference).ToArray();
            });
        }

        public DataObjectRef[] SearchDataObjectsByType(DataObjectTypeRef typeRef)
        {
            return DataObjectStore.Read(d => d.Objects.Where(o => o.TypeRef.Equals(typeRef)).Select(o => o.Reference).ToArray());
        }

        public DataObjectRef[] SearchDataObjectByMetadataValue(Metadata metadata, DataObjectTypeRef typeRef)
        {
            // The filter is built once, outside the store call, and applied to each record of the
            // given type.
            var filter = new MetadataFilter(metadata);
            return DataObjectStore.Read(d => d.Objects.Where(o => o.TypeRef.Equals(typeRef) && filter.Matches(o)).Select(o => o.Reference).ToArray());
        }

        public void UpdataDataObject(DataObject dataObject)
        {
            var user = UserName;
            DataObjectStore.Change(d =>
            {
                var record = DataObjectStore.Find(d, dataObject.Reference);
                // The caller's object must carry the same LastModifiedTime as the stored record.
                // If another change has stamped the record since, the update fails and the message
                // says who changed it and when.
                if (record.LastModifiedTime != dataObject.LastModifiedTime)
                    throw new OptimisticLockException(string.Format("The data object '{0}' was changed by {1} at {2:u}.",
                        record.Name, record.LastModifiedBy, record.LastModifiedTime));
                // Both checks get the record's own reference, parent and type, and run before any
                // field changes, so a throw leaves the record as it was.
                DataObjectStore.CheckName(d, dataObject.Name, record.ParentRef, record.TypeRef, record.Reference);
                DataObjectStore.CheckUniqueKey(d, dataObject.Metadata, record.TypeRef, record.Reference);

                // Only name, description and metadata come from the caller's object, through its
                // Copy. Parent, type and reference stay as stored.
                var changed = DataObjectStore.Copy(dataObject);
                record.Name = changed.Name;
                record.Description = changed.Description;
                record.Metadata = changed.Metadata;
                record.LastModifiedBy = user;
                // Each change gets a later stamp than the one before, which is what the lock compares.
                var now = DateTime.UtcNow;
                // If the clock reads a time at or before the stored stamp, the new stamp is the
                // stored one plus one tick.
                record.LastModifiedTime = now > record.LastModifiedTime ? now : record.LastModifiedTime.AddTicks(1);
            });
        }

        public void MoveDataObject(DataObjectRef objRef, DataObjectRef newParentRef)
        {
            DataObjectStore.Change(d =>
            {
                var record = DataObjectStore.Find(d, objRef);
                // Walks from the new parent up through each ancestor until one has no parent.
                // Meeting the moved record on the way means it would end up under itself or one of
                // its descendants; naming the record itself as parent is caught on the first step.
                for (var above = DataObjectStore.Find(d, newParentRef); above != null;
                     above = above.ParentRef == null ? null : DataObjectStore.Find(d, above.ParentRef))
                {
                    if (above.Reference.Equals(record.Reference))
                        throw new InvalidDataObjectMovementException(string.Format("The data object '{0}' cannot be moved under itself.", record.Name));
                }
                // The name must fit among the new parent's children, and it is checked before
                // ParentRef changes.
                DataObjectStore.CheckName(d, record.Name, newParentRef, record.TypeRef, record.Reference);
                record.ParentRef = newParentRef;
            });
        }

        public void DeleteDataObject(DataObjectRef objRef)
        {
            DataObjectStore.Change(d =>
            {
                var record = DataObjectStore.Find(d, objRef);
                // Only objects without children can be deleted, and children of any type count.
                if (DataObjectStore.Children(d, objRef).Any())
                    throw new DataObjectHasChildrenException(string.Format("The data object '{0}' has children.", record.Name));
                d.Objects.Remove(record);
                // Every attachment of the record goes with it, whatever its owner, matched by
                // object id.
                DataObjectStore.RemoveAttachments(d, d.Attachments.Where(a => a.ObjectId == objRef.Id).ToList());
            });
        }

        public void WriteAttachment(Attachment attachment)
        {
            // A user attachment is stored under its owner's id. With no owner it goes under 0, the
            // same id the shared read, delete and list calls use.
            DataObjectStore.WriteAttachment(attachment, UserRef.IsNullOrEmpty(attachment.Owner) ? 0 : attachment.Owner.Id);
        }

        public void WriteSystemAttachment(Attachment attachment)
        {
            DataObjectStore.WriteAttachment(attachment, 0);
        }

        public Attachment ReadAttachment(DataObjectRef objRef, string name)
        {
            return ReadAttachment(objRef, name, 0);
        }

        public void DeleteAttachment(DataObjectRef objRef, string name)
        {
            DataObjectStore.DeleteAttachment(objRef, name, 0);
        }

        public string[] GetAttachments(DataObjectRef objRef)
        {
            return DataObjectStore.GetAttachmentNames(objRef, 0);
        }

        public Attachment ReadUserAttachment(DataObjectRef objRef, string name, UserRef owner)
        {
            return ReadAttachment(objRef, name, owner.Id);
        }

        public void DeleteUserAttachment(DataObjectRef objRef, string name, UserRef owner)
        {
            DataObjectStore.DeleteAttachment(objRef, name, owner.Id);
        }

        public string[] GetUserAttachments(DataObjectRef objRef, UserRef owner)
        {
            return DataObjectStore.GetAttachmentNames(objRef, owner.Id);
        }

        /// <summary>
        /// Turns a null result from the store into AttachmentNotFoundException, for shared and user
        /// reads alike.
        /// </summary>
        private static Attachment ReadAttachment(DataObjectRef objRef, string name, int ownerId)
        {
            var attachment = DataObjectStore.ReadAttachment(objRef, name, ownerId);
            if (attachment == null)
                throw new AttachmentNotFoundException(string.Format("The data object {0} has no attachment '{1}'.", objRef, name));
            return attachment;
        }
    }
}
