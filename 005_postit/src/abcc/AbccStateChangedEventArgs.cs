/*
 * Carries the new and the previous State as event data for a state change.
 */
namespace postit.abcc {
    using System;
    using postit.enums;

    public class AbccStateChangedEventArgs : EventArgs {

        #region properties

        public State CurrentState { get; private set; }

        public State PreviousState { get; private set; }

        #endregion

        #region construction

        /// <summary>
        /// Takes current first, then previous; swapping them inverts the reported transition.
        /// </summary>
        public AbccStateChangedEventArgs(State currentState, State previousState) {
            CurrentState = currentState;
            PreviousState = previousState;
        }

        #endregion
    }
}
