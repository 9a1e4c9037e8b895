using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;
using Attachment = Agilent.CyvaVik.EntityServices.Data.Attachment;

namespace Agilent.CyvaVik.DataObjects.Service
{
    /// <summary>
    /// The record store: typed records under a parent, with name, description, metadata and
    /// attachments. It checks no permissions; the callers do.
    /// </summary>
    public interface IDataObjectService
    {
        DataObjectType[] GetAllDataObjectTypes();

        /// <summary>Creates a record of the prototype's type under its parent and returns its reference.</summary>
        DataObjectRef CreateDataObject(DataObject prototype);

        DataObject GetDataObjectByRef(DataObjectRef objRef);

        /// <summary>The records in the order of <paramref name="objRefs"/>.</summary>
        DataObject[] GetDataObjectByRefBatch(DataObjectRef[] objRefs);

        DataObjectInfo GetDataObjectInfoByRef(DataObjectRef objRef);

        DataObjectInfo[] GetDataObjectInfoByRefBatch(DataObjectRef[] objRefs);

        DataObjectRef[] GetDataObjectChildrenRefs(DataObjectRef parentRef, DataObjectTypeRef typeRef);

        DataObjectRef[] SearchDataObjectsByType(DataObjectTypeRef typeRef);

        /// <summary>The records of that type with a metadata item equal to <paramref name="metadata"/>.</summary>
        DataObjectRef[] SearchDataObjectByMetadataValue(Metadata metadata, DataObjectTypeRef typeRef);

        /// <summary>
        /// Writes name, description and metadata; throws <see cref="OptimisticLockException"/> when
        /// the record was changed since the <see cref="DataObjectInfo.LastModifiedTime"/> it carries.
        /// </summary>
        void UpdataDataObject(DataObject dataObject);

        void MoveDataObject(DataObjectRef objRef, DataObjectRef newParentRef);

        /// <summary>Deletes the record and its attachments; refused while it has children.</summary>
        void DeleteDataObject(DataObjectRef objRef);

        /// <summary>Writes the attachment of the record, a user's own one when it has an owner.</summary>
        void WriteAttachment(Attachment attachment);

        /// <summary>Writes the attachment as the record's own, whatever owner it carries.</summary>
        void WriteSystemAttachment(Attachment attachment);

        Attachment ReadAttachment(DataObjectRef objRef, string name);

        void DeleteAttachment(DataObjectRef objRef, string name);

        string[] GetAttachments(DataObjectRef objRef);

        Attachment ReadUserAttachment(DataObjectRef objRef, string name, UserRef owner);

        void DeleteUserAttachment(DataObjectRef objRef, string name, UserRef owner);

        string[] GetUserAttachments(DataObjectRef objRef, UserRef owner);
    }
}
