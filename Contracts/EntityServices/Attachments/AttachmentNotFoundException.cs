/*
 * Reports a missing named attachment as an EntityServicesException, so callers can catch it
 * together with the other entity service errors.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.CyvaVik.EntityServices.Attachments
{
    /// <summary>The entity has no attachment of that name.</summary>
    [Serializable]
    public class AttachmentNotFoundException : EntityServicesException
    {
        /// <summary>
        /// Takes over the wrapped error's message and keeps that error as the inner exception.
        /// </summary>
        public AttachmentNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }

        protected AttachmentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
