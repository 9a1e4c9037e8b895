/*
 * An exception for a folder that is absent from a storage. It has no parameterless constructor, so
 * a message is always required; the protected constructor rebuilds it from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// The folder does not exist in the storage.
    /// </summary>
    [Serializable]
    public class FolderNotFoundException : ExternalStorageException
    {
        public FolderNotFoundException(string message) : base(message)
        {
        }

        public FolderNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FolderNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
