/*
 * Signals that a project group still has children, which blocks the requested operation. The
 * inner-only constructor takes its message from the wrapped exception.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class ProjectGroupHasChildrenException : SharedServicesException
    {
        public ProjectGroupHasChildrenException()
        {
        }

        public ProjectGroupHasChildrenException(string message) : base(message)
        {
        }

        public ProjectGroupHasChildrenException(string message, Exception inner) : base(message, inner)
        {
        }

        public ProjectGroupHasChildrenException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
