/*
 * Missing-location error under the not-found base. The inner-only constructor passes the message
 * of inner upward, so a null inner throws NullReferenceException.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class LocationNotFoundException : EntityNotFoundException
    {
        public LocationNotFoundException()
        {
        }

        public LocationNotFoundException(string message) : base(message)
        {
        }

        public LocationNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public LocationNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
