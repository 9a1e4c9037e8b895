using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.Data
{
    /// <summary>
    /// An object with the same key exists already.
    /// </summary>
    [Serializable]
    public class DuplicateKeyException : Exception
    {
        public DuplicateKeyException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DuplicateKeyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
