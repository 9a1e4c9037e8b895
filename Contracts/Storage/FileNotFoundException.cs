/*
 * An exception for a file that is absent from a storage. Its four constructors only pass their
 * arguments on to ExternalStorageException, and the protected one rebuilds the exception from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// The file does not exist in the storage.
    /// </summary>
    [Serializable]
    public class FileNotFoundException : ExternalStorageException
    {
        public FileNotFoundException()
        {
        }

        public FileNotFoundException(string message) : base(message)
        {
        }

        public FileNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FileNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
