/*
 * State machine over EntityState values, with all behaviour inherited from the generic
 * StateMachine.
 */
namespace Agilent.CyvaVik.SharedServices {
    internal class EntityStateMachine : StateMachine<EntityState> {
        
    }
}
