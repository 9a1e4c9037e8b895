/*
 * A state machine over PrincipalState that adds nothing to StateMachine.
 */
namespace Agilent.CyvaVik.SharedServices.Security
{
    internal class PrincipalStateMachine : StateMachine<PrincipalState>
    {
    }
}
