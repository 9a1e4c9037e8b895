/*
 * Gives security entities a state machine typed to SecurityEntityState.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
    internal class SecurityEntityStateMachine : StateMachine<SecurityEntityState>
    {
    }
}
