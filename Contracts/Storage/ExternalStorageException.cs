/*
 * Base exception of storage failures; AuthenticationException and
 * ExternalStoragePermissionException derive from it, so one catch handles all three.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// A storage could not do what was asked of it.
    /// </summary>
    [Serializable]
    public class ExternalStorageException : Exception
    {
        public ExternalStorageException()
        {
        }

        public ExternalStorageException(string message) : base(message)
        {
        }

        public ExternalStorageException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Uses inner's Message as its own; a null inner throws NullReferenceException before the
        /// base constructor runs.
        /// </summary>
        public ExternalStorageException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected ExternalStorageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
