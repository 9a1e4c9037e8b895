/*
 * Missing-project error under the not-found base. The inner-only constructor passes the message of
 * inner upward, so a null inner throws NullReferenceException.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectNotFoundException : EntityNotFoundException
    {
        public ProjectNotFoundException()
        {
        }

        public ProjectNotFoundException(string message) : base(message)
        {
        }

        public ProjectNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
