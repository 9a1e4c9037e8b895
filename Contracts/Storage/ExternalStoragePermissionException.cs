using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// The storage refused the operation to the current account.
    /// </summary>
    [Serializable]
    public class ExternalStoragePermissionException : ExternalStorageException
    {
        public ExternalStoragePermissionException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ExternalStoragePermissionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
