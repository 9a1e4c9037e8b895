using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Exception is thrown when a specified storage type is not supported.
    /// </summary>
    [Serializable]
    public class WrongStorageTypeException : ExternalStorageException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WrongStorageTypeException"/> class.
        /// </summary>
        public WrongStorageTypeException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WrongStorageTypeException"/> class.
        /// </summary>
        /// <param name="message">Additional information about the exception.</param>
        public WrongStorageTypeException(string message) : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WrongStorageTypeException"/> class.
        /// </summary>
        /// <param name="message">Additional information about the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public WrongStorageTypeException(string message, Exception inner) : base(message, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WrongStorageTypeException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        public WrongStorageTypeException(Exception innerException) : base(innerException.Message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WrongStorageTypeException"/> class with serialized data.
        /// </summary>
        protected WrongStorageTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
