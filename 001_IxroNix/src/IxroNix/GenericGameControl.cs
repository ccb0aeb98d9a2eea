using System;
using UnityEngine;
using IxroNix;

namespace IxroNix
{
    public class GenericGameControl<T, TEnum> : SingletonBehaviour<T>
    where T : GenericGameControl<T, TEnum>
    {
        protected TEnum currentState;
        public static TEnum CurrentState
        {
            get
            {
                // Checks the raw field so reading state never creates a singleton; with no
                // instance the default enum value is returned.
                if (SingletonBehaviour<T>._instance == null) return default(TEnum);
                return ((GenericGameControl<T, TEnum>)Instance).currentState;
            }
        }

        protected TEnum lastState;
        public static TEnum LastState
        {
            get
            {
                if (SingletonBehaviour<T>._instance == null) return default(TEnum);
                return ((GenericGameControl<T, TEnum>)Instance).lastState;
            }
        }

        protected Action<TEnum> onChangedState;
        public Action<TEnum> OnChangedState
        {
            get { return onChangedState; }
            set
            {
                // When the new delegate has more entries than the current one, it is treated as a
                // subscription and only the newest listener is called at once with the current
                // state. A null value clears the delegate, so the last listener can be
                // unsubscribed through this setter.
                if (value == null)
                {
                    onChangedState = null;
                    return;
                }
                var invocations = value.GetInvocationList();
                if (onChangedState == null || invocations.Length > onChangedState.GetInvocationList().Length)
                {
                    invocations[invocations.Length- 1].DynamicInvoke(currentState);
                }
                onChangedState = value;
            }
        }
        private TEnum previousState;

        public virtual void SwitchGameState(TEnum newState)
        {
            lastState = currentState;
            currentState = newState;

            // States are compared by name, so switching to the same state updates lastState but
            // notifies nobody and leaves previousState unchanged.
            if (lastState.ToString() != newState.ToString())
            {
                previousState = lastState;
                if (onChangedState != null) onChangedState.DynamicInvoke(newState);
            }
        }

        /// <summary>
        /// previousState only moves on real changes, so calling this twice toggles between the two
        /// most recent distinct states.
        /// </summary>
        public void GoBackToPreviousState()
        {
            SwitchGameState(previousState);
        }
    }
}
