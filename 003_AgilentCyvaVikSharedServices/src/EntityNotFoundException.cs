/*
 * Common base for the not-found errors on projects, project groups, instruments, controllers,
 * drivers, locations, printers, print servers and applications. Callers can catch any missing
 * record through this one type.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class EntityNotFoundException : SharedServicesException
    {
        public EntityNotFoundException()
        {
        }

        public EntityNotFoundException(string message) : base(message)
        {
        }

        public EntityNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public EntityNotFoundException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
