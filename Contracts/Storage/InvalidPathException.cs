using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// The path does not belong to the storage or is not allowed there.
    /// </summary>
    [Serializable]
    public class InvalidPathException : ExternalStorageException
    {
        public InvalidPathException(string message) : base(message)
        {
        }

        protected InvalidPathException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
