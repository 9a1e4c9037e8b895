using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.DataObjects.Service.Database
{
    /// <summary>An attachment as the server's own code reads and writes it in the record store.</summary>
    public class Attachment : EntityServices.Data.Attachment
    {
    }

    /// <summary>The record's own attachments, straight from the store, with no user and no permission check.</summary>
    public interface IAttachmentManager
    {
        void WriteAttachment(Attachment attachment);

        /// <summary>Throws <see cref="AttachmentNotFoundException"/> when there is none.</summary>
        Attachment ReadAttachment(DataObjectRef objRef, string name);

        /// <summary>Deletes the attachment if there is one.</summary>
        void DeleteAttachment(DataObjectRef objRef, string name);

        string[] GetAttachments(DataObjectRef objRef);
    }

    public class DbAttachmentManager : IAttachmentManager
    {
        public void WriteAttachment(Attachment attachment)
        {
            DataObjectStore.WriteAttachment(attachment, 0);
        }

        public Attachment ReadAttachment(DataObjectRef objRef, string name)
        {
            var stored = new DataObjectService(UserRef.Empty).ReadAttachment(objRef, name);
            return new Attachment { ObjectReference = stored.ObjectReference, Name = stored.Name, Type = stored.Type, TextData = stored.TextData };
        }

        public void DeleteAttachment(DataObjectRef objRef, string name)
        {
            DataObjectStore.DeleteAttachment(objRef, name, 0);
        }

        public string[] GetAttachments(DataObjectRef objRef)
        {
            return DataObjectStore.GetAttachmentNames(objRef, 0);
        }
    }
}
