// Stand-in for MoreMountains Tools' AI brain: AIBrain holds named AIStates (actions + transitions,
// src's AIActionsList/AITransitionsList) and each frame performs the current state's actions, then
// follows the first transition whose decision names a target state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>What actions and decisions share: their brain, initialized once.</summary>
    public abstract class AIBrainPart : MonoBehaviour
    {
        protected AIBrain _brain;
        bool _initialized;

        protected virtual void Start() => InitializeOnce(null);

        /// <summary>Sets _brain (the AIBrain on this object) before Initialization, once.</summary>
        internal void InitializeOnce(AIBrain brain)
        {
            if (brain != null) _brain = brain;
            if (_initialized) return;
            _initialized = true;
            if (_brain == null) _brain = GetComponent<AIBrain>();
            RunInitialization();
        }

        private protected abstract void RunInitialization();
    }

    public abstract class AIAction : AIBrainPart
    {
        public bool ActionInProgress { get; set; }
        private protected override void RunInitialization() => Initialization();

        protected virtual void Initialization()
        {
            if (_brain == null) _brain = GetComponent<AIBrain>();
        }

        public abstract void PerformAction();
        public virtual void OnEnterState() => ActionInProgress = true;
        public virtual void OnExitState() => ActionInProgress = false;
    }

    public abstract class AIDecision : AIBrainPart
    {
        public bool DecisionInProgress { get; set; }
        private protected override void RunInitialization() => Initialization();

        public virtual void Initialization()
        {
            if (_brain == null) _brain = GetComponent<AIBrain>();
        }

        public abstract bool Decide();
        public virtual void OnEnterState() => DecisionInProgress = true;
        public virtual void OnExitState() => DecisionInProgress = false;
    }

    [Serializable]
    public class AIState
    {
        public string StateName;
        public AIActionsList Actions = new AIActionsList();
        public AITransitionsList Transitions = new AITransitionsList();

        internal void Initialize(AIBrain brain)
        {
            foreach (var action in Actions) if (action != null) action.InitializeOnce(brain);
            foreach (var transition in Transitions) if (transition != null && transition.Decision != null) transition.Decision.InitializeOnce(brain);
        }

        public virtual void EnterState()
        {
            foreach (var action in Actions) if (action != null) action.OnEnterState();
            foreach (var transition in Transitions) if (transition != null && transition.Decision != null) transition.Decision.OnEnterState();
        }

        public virtual void ExitState()
        {
            foreach (var action in Actions) if (action != null) action.OnExitState();
            foreach (var transition in Transitions) if (transition != null && transition.Decision != null) transition.Decision.OnExitState();
        }

        public virtual void PerformActions()
        {
            foreach (var action in Actions.ToArray()) if (action != null) action.PerformAction();
        }

        /// <summary>The first transition whose outcome names a state (TrueState when its decision holds,
        /// else FalseState) moves the brain there; the rest are not evaluated.</summary>
        public virtual void EvaluateTransitions(AIBrain brain)
        {
            foreach (var transition in Transitions.ToArray())
            {
                if (transition == null || transition.Decision == null) continue;
                var next = transition.Decision.Decide() ? transition.TrueState : transition.FalseState;
                if (string.IsNullOrEmpty(next)) continue;
                brain.TransitionToState(next);
                return;
            }
        }
    }

    public class AIBrain : MonoBehaviour
    {
        public List<AIState> States = new List<AIState>();
        public bool BrainActive = true;
        public Transform Target;
        public bool IsStealth;
        public bool IsBoss;
        public bool IsElite;
        public AIState CurrentState { get; protected set; }
        public float TimeInThisState { get; protected set; }

        protected virtual void Start() => ResetBrain();

        protected virtual void Update()
        {
            if (!BrainActive || CurrentState == null) return;
            TimeInThisState += Time.deltaTime;
            CurrentState.PerformActions();
            if (!BrainActive || CurrentState == null) return;
            CurrentState.EvaluateTransitions(this);
        }

        /// <summary>Exits the current state and enters the state named newStateName, if it exists and differs.</summary>
        public virtual void TransitionToState(string newStateName)
        {
            var next = States.Find(s => s != null && s.StateName == newStateName);
            if (next == null || next == CurrentState) return;
            CurrentState?.ExitState();
            CurrentState = next;
            TimeInThisState = 0f;
            CurrentState.EnterState();
        }

        /// <summary>Initializes every state's actions and decisions, then enters the first state.</summary>
        public virtual void ResetBrain()
        {
            // The library's ResetBrain runs Initialization on every action and decision each time
            // it is called, and sets BrainActive and enabled back to true. Here each part is
            // initialized at most once, through InitializeOnce, and BrainActive stays as it was.
            foreach (var state in States) state?.Initialize(this);
            CurrentState?.ExitState();
            CurrentState = States.Count > 0 ? States[0] : null;
            TimeInThisState = 0f;
            CurrentState?.EnterState();
        }
    }

    [Serializable]
    public class ReorderableArray<T> : IList<T>
    {
        public List<T> array = new List<T>();

        public T this[int index] { get => array[index]; set => array[index] = value; }
        public int Count => array.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => array.Add(item);
        public void Clear() => array.Clear();
        public bool Contains(T item) => array.Contains(item);
        public void CopyTo(T[] target, int arrayIndex) => array.CopyTo(target, arrayIndex);
        public int IndexOf(T item) => array.IndexOf(item);
        public void Insert(int index, T item) => array.Insert(index, item);
        public bool Remove(T item) => array.Remove(item);
        public void RemoveAt(int index) => array.RemoveAt(index);
        public T[] ToArray() => array.ToArray();
        public IEnumerator<T> GetEnumerator() => array.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => array.GetEnumerator();
    }
}
