/*
 * Missing-project-group error under the not-found base. Its inner-only constructor passes the
 * message of inner to the base, so a null inner throws NullReferenceException.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectGroupNotFoundException : EntityNotFoundException
    {
        public ProjectGroupNotFoundException()
        {
        }

        public ProjectGroupNotFoundException(string message) : base(message)
        {
        }

        public ProjectGroupNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectGroupNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
