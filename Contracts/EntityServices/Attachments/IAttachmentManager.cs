/*
 * Stores, reads, lists and deletes named attachments of a record, each addressed by the record's
 * reference plus a name.
 */
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.EntityServices.Attachments
{
    [ServiceContract]
    public interface IAttachmentManager
    {
        [OperationContract]
        void WriteAttachment(DataObjectRef objRef, string name, Attachment value);

        /// <summary>Null when there is no such attachment and <paramref name="throwIfNotFound"/> is false.</summary>
        [OperationContract]
        Attachment ReadAttachment(DataObjectRef objRef, string name, bool throwIfNotFound);

        [OperationContract]
        void DeleteAttachment(DataObjectRef objRef, string name);

        [OperationContract]
        bool DoesAttachmentExist(DataObjectRef objRef, string name);

        /// <summary>
        /// Returns the names under which the record has attachments; each can be passed as the name
        /// argument of the other operations.
        /// </summary>
        [OperationContract]
        string[] GetAttachmentNames(DataObjectRef objRef);
    }
}
