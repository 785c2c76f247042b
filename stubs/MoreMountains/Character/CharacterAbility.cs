// Stand-in for the TopDownEngine CharacterAbility: the base of every character ability. Awake runs
// PreInitialization, Start runs Initialization (which binds the ability to its Character); the
// Character then drives HandleInput / Early / Process / LateProcessAbility and UpdateAnimator each
// frame, and forwards the Health hit, death and revive callbacks.
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class CharacterAbility : MonoBehaviour
    {
        /// <summary>When false, the Character skips this ability's input and processing.</summary>
        public bool AbilityPermitted = true;
        /// <summary>Played by PlayAbilityStartFeedbacks / PlayAbilityStopFeedbacks.</summary>
        public MMFeedbacks AbilityStartFeedbacks;
        public MMFeedbacks AbilityStopFeedbacks;

        public bool AbilityInitialized { get; protected set; }

        protected Character _character;
        protected TopDownController _controller;
        protected TopDownController2D _controller2D;
        protected MMStateMachine<CharacterStates.MovementStates> _movement;
        protected MMStateMachine<CharacterStates.CharacterConditions> _condition;
        protected Health _health;
        protected Animator _animator;
        protected CharacterMovement _characterMovement;
        protected InputManager _inputManager;

        /// <summary>Shown at the top of the ability's inspector.</summary>
        public virtual string HelpBoxText() => "";

        protected virtual void Awake() => PreInitialization();

        protected virtual void Start() => Initialization();

        protected virtual void OnEnable() { }

        /// <summary>Runs on Awake: grabs the components only (the Character may not be awake yet).</summary>
        protected virtual void PreInitialization()
        {
            _character = GetComponentInParent<Character>();
            _controller = FindController();
            _controller2D = _controller as TopDownController2D;
        }

        /// <summary>Runs on Start: binds the ability to its Character's state machines, health, animator and input.</summary>
        protected virtual void Initialization()
        {
            if (_character == null) _character = GetComponentInParent<Character>();
            if (_controller == null) _controller = FindController();
            _controller2D = _controller as TopDownController2D;
            if (_character != null)
            {
                _character.EnsureInitialized();
                _character.RegisterAbility(this);
                _movement = _character.MovementState;
                _condition = _character.ConditionState;
                _health = _character.Health;
                _animator = _character._animator;
                _characterMovement = _character.CharacterMovement;
                _inputManager = _character.LinkedInputManager;
            }
            else
            {
                _health = GetComponent<Health>();
                _animator = GetComponent<Animator>();
                _characterMovement = GetComponent<CharacterMovement>();
            }
            InitializeAnimatorParameters();
            AbilityInitialized = true;
        }

        TopDownController FindController()
        {
            var controller = GetComponent<TopDownController>();
            if (controller == null && _character != null) controller = _character.GetComponent<TopDownController>();
            return controller;
        }

        /// <summary>Reads this ability's input from the linked InputManager (players only).</summary>
        protected virtual void HandleInput() { }

        public virtual void EarlyProcessAbility() { }

        public virtual void ProcessAbility() { }

        public virtual void LateProcessAbility() { }

        /// <summary>Registers the animator parameters this ability drives.</summary>
        protected virtual void InitializeAnimatorParameters() { }

        /// <summary>Sends this ability's state to the animator, once per frame after processing.</summary>
        public virtual void UpdateAnimator() { }

        /// <summary>Called by the Character when it is reset (on death).</summary>
        public virtual void ResetAbility() { }

        /// <summary>Called when the character's Health is hit (damage taken, not absorbed by armor).</summary>
        protected virtual void OnHit() { }

        /// <summary>Called when the character's Health dies.</summary>
        protected virtual void OnDeath() { }

        /// <summary>Called when the character's Health is revived.</summary>
        protected virtual void OnRespawn() { }

        /// <summary>Hashes the parameter name and lists it in the character's animator parameters (the
        /// type is not checked: the animator stand-in holds no controller).</summary>
        protected virtual void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType, out int parameter)
        {
            parameter = Animator.StringToHash(parameterName);
            if (_animator == null || _character == null) return;
            _character._animatorParameters.Add(parameter);
        }

        public virtual void PlayAbilityStartFeedbacks()
        {
            if (AbilityStartFeedbacks != null) AbilityStartFeedbacks.PlayFeedbacks();
        }

        public virtual void StopStartFeedbacks()
        {
            if (AbilityStartFeedbacks != null) AbilityStartFeedbacks.StopFeedbacks();
        }

        public virtual void PlayAbilityStopFeedbacks()
        {
            if (AbilityStopFeedbacks != null) AbilityStopFeedbacks.PlayFeedbacks();
        }

        // Entry points for the Character (the callbacks themselves are protected, as src overrides them).
        internal void InternalHandleInput()
        {
            if (_inputManager == null) return;
            HandleInput();
        }
        internal void InternalOnHit() => OnHit();
        internal void InternalOnDeath() => OnDeath();
        internal void InternalOnRespawn() => OnRespawn();
    }
}
