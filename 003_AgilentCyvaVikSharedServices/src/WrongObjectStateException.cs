/*
 * Reports an entity whose state does not allow the requested operation. The two-argument
 * constructor builds its message from the current state and the allowed states.
 */
using System;
namespace Agilent.CyvaVik.SharedServices
{
    [Serializable]
    public class WrongObjectStateException : SharedServicesException
    {
        /// <summary>
        /// For example, "Draft" with {"Open", "Closed"} gives "Current state of entity: Draft, but
        /// should be: Open, Closed". A null array makes string.Join throw ArgumentNullException.
        /// </summary>
        public WrongObjectStateException(string currentState, string[] possibleStates) :
            this(string.Format("Current state of entity: {0}, but should be: {1}", currentState,
                string.Join(", ", possibleStates)))
        {
        }

        public WrongObjectStateException(string message) : base(message)
        {
        }

        public WrongObjectStateException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
