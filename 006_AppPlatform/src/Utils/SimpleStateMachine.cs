/*
 * Drives a state machine with string-named states, where each state may have a transition function
 * giving the next state and a handler run on entry. One NextState call follows transitions until a
 * state's transition returns that same state or a reached state has none.
 */
using System;
using System.Collections.Concurrent;

namespace App.Platform.Utils
{
    public class SimpleStateMachine
    {
        protected string currentState;
        protected ConcurrentDictionary<string, Func<string>> transitions = new ConcurrentDictionary<string, Func<string>>();
        protected ConcurrentDictionary<string, Action> enterHandlers = new ConcurrentDictionary<string, Action>();

        public string State
        {
            get
            {
                return currentState;
            }
        }

        public SimpleStateMachine(string initialState)
        {
            currentState = initialState;
        }

        /// <summary>
        /// Returns true when it settles and false when there is no transition to follow; e.g. A→B
        /// plus B→B ends in B with B's handler run once and true, while A→B alone ends in B and
        /// false. Transitions must eventually return their own state for the loop to end.
        /// </summary>
        public bool NextState()
        {
            Func<string> transition;
            if (!transitions.TryGetValue(currentState, out transition))
            {
                return false;
            }

            string nextState;
            while ((nextState = transition()) != currentState)
            {
                currentState = nextState;

                Action handler;
                // The entry handler runs before the next transition is called, so it can change
                // what that transition returns.
                if (enterHandlers.TryGetValue(currentState, out handler))
                {
                    handler();
                }

                if (!transitions.TryGetValue(currentState, out transition))
                {
                    return false;
                }
            }
            return true;
        }

        public void AddTransition(string state, Func<string> transition)
        {
            // A second registration for the same state replaces the first.
            transitions[state] = transition;
        }

        public void OnEnter(string state, Action handler)
        {
            enterHandlers[state] = handler;
        }
    }
}
