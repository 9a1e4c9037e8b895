using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices {
    /// <summary>
    /// Represent State machine for states that behave like bit mask 1, 2, 4, 8, 0x10 and so on 
    /// </summary>
    /// <typeparam name="TState"> any int32-based enumeration </typeparam>
    internal class StateMachine<TState> {
        public TState Current { get; private set; }

        private static readonly TState[] AllPossibleStates = LoadAllStates();
        private static TState[] LoadAllStates() {
            return (TState[])Enum.GetValues(typeof(TState));
        }


        /// <summary>
        /// Sets current state
        /// </summary>
        /// <param name="newState"> must contain only one state</param>
        public void Set(TState newState) {
            if (!ContainsOnlyOneState(newState)) throw new ArgumentOutOfRangeException("newState");
            Current = newState;
        }


        /// <summary>
        /// Ensures cerrent state to be contained in the specific state
        /// </summary>
        /// <param name="possibleStates">See example </param>
        /// <example>Check(PrincipalState.Ready | PrincipalState.NotCreatedYet);</example>
        public void Check(TState possibleStates) {
            if (!Contains(possibleStates, Current)) {
                string[] possible = Decompose(possibleStates).ConvertAll<string>(s => s.ToString()).ToArray();
                throw new WrongObjectStateException(Current.ToString(), possible);
            }
        }

        private static bool ContainsOnlyOneState(TState newSate) {
            return Decompose(newSate).Count == 1;
        }

        private static List<TState> Decompose(TState compositeState) {
            List<TState> res = new List<TState>();
            foreach (TState possibleState in AllPossibleStates) {
                if (Contains(compositeState, possibleState)) {
                    res.Add(possibleState);
                }
            }
            return res;
        }
        private static bool Contains(TState states, TState certainState) {
            return (Convert.ToInt32(states) & Convert.ToInt32(certainState)) != 0;
        }
    }
}
