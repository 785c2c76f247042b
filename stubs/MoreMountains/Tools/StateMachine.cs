// Stand-in for MoreMountains Tools' MMStateMachine<T>: holds the current and previous state of an enum.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public class MMStateMachine<T> where T : struct, IComparable, IConvertible, IFormattable
    {
        public GameObject Target;
        public bool TriggerEvents;
        public T CurrentState { get; protected set; }
        public T PreviousState { get; protected set; }

        public MMStateMachine() { }
        public MMStateMachine(GameObject target, bool triggerEvents)
        {
            Target = target;
            TriggerEvents = triggerEvents;
        }

        /// <summary>Switches to newState; the same state again changes nothing.</summary>
        public virtual void ChangeState(T newState)
        {
            if (EqualityComparer<T>.Default.Equals(newState, CurrentState)) return;
            PreviousState = CurrentState;
            CurrentState = newState;
        }
    }
}
