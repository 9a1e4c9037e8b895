/*
 * Raised when a requested attachment is absent. It derives directly from the root type rather than
 * from the not-found base, so a handler for that base does not catch it.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class AttachmentNotFoundException : SharedServicesException
    {
        public AttachmentNotFoundException()
        {
        }

        public AttachmentNotFoundException(string message) : base(message)
        {
        }

        public AttachmentNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public AttachmentNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
