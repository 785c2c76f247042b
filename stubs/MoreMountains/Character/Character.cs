// Stand-in for the TopDownEngine Character, as this project extended it: the hub that finds the
// character's Health, abilities, controller, input and model on Awake, hooks Health.OnHit / OnDeath
// / OnRevive and forwards them to every ability, and runs the abilities every frame.
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class Character : MonoBehaviour
    {
        public enum CharacterTypes { Player, Enemy, Boss, Replica }
        /// <summary>Type2D first: this is a 2D game.</summary>
        public enum CharacterDimensions { Type2D, Type3D }

        [Header("Character")]
        public CharacterTypes CharacterType = CharacterTypes.Enemy;
        public CharacterDimensions CharacterDimension = CharacterDimensions.Type2D;
        /// <summary>The character's data asset (CharacterData for players, EnemyData for enemies).</summary>
        public Data Data;
        /// <summary>The character's level (1 to 5). For a player it is read on Awake from the saved
        /// character level (Datas.CharacterLv), when one is saved.</summary>
        public int Lv = 1;

        [Header("Model")]
        /// the visual part of the character (flipped by CharacterOrientation2D)
        public GameObject CharacterModel;
        /// the animator to drive; when empty, the first Animator on the model or the character is used
        public Animator CharacterAnimator;
        /// the sprite hidden by the stealth skill; when empty, the first SpriteRenderer on the model or the character is used
        public SpriteRenderer CharacterSprite;
        /// the object the camera follows; when empty, a "CameraTarget" child is created on Awake
        public GameObject CameraTarget;

        [Header("State")]
        public bool Stealth;

        // Components -------------------------------------------------------------------------
        public Health Health { get; protected set; }
        public CharacterHandleWeapon CharacterHandleWeapon { get; protected set; }
        public CharacterInventory CharacterInventory { get; protected set; }
        public CharacterArtifact CharacterArtifact { get; protected set; }
        public CharacterSkill CharacterSkill { get; protected set; }
        public CharacterDebuff2D CharacterDebuff { get; protected set; }
        public CharacterCharge2D CharacterCharge { get; protected set; }
        public CharacterAutoAiming2D CharacterAutoAiming { get; protected set; }
        public CharacterMovement CharacterMovement { get; protected set; }
        public CharacterJump2D CharacterJump { get; protected set; }
        public CharacterOrientation2D Orientation2D { get; protected set; }
        public TopDownController Controller { get; protected set; }
        /// <summary>The InputManager singleton for a Player; null for the other types.</summary>
        public InputManager LinkedInputManager { get; protected set; }
        public Animator _animator { get; protected set; }
        /// <summary>Hashes of the animator parameters the abilities registered.</summary>
        public HashSet<int> _animatorParameters { get; protected set; } = new HashSet<int>();

        // State --------------------------------------------------------------------------------
        public MMStateMachine<CharacterStates.MovementStates> MovementState { get; protected set; }
        public MMStateMachine<CharacterStates.CharacterConditions> ConditionState { get; protected set; }
        /// <summary>True while an auto-aiming character has this one as its nearest target (OnTarget).</summary>
        public bool Targeted { get; protected set; }
        /// <summary>True once InitializationToElite has been applied.</summary>
        public bool IsElite { get; protected set; }

        protected CharacterAbility[] _characterAbilities = new CharacterAbility[0];
        protected bool _initialized;
        protected bool _eliteHealthPending;
        protected Health _hookedHealth;

        protected virtual void Awake() => Initialization();

        internal void EnsureInitialized()
        {
            if (!_initialized) Initialization();
        }

        /// <summary>Finds the components, the model, the animator and the input manager, creates the
        /// state machines and hooks the Health callbacks.</summary>
        protected virtual void Initialization()
        {
            if (MovementState == null) MovementState = new MMStateMachine<CharacterStates.MovementStates>(gameObject, false);
            if (ConditionState == null) ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>(gameObject, false);

            GrabComponents();
            CacheAbilities();

            if (CharacterType == CharacterTypes.Player)
            {
                LinkedInputManager = InputManager.Instance;
                if (Data != null && Data.ID >= 1 && Data.ID <= Datas.CharacterLv.Length)
                    Lv = ES3.Load<int>(Datas.CharacterLv[Data.ID - 1], Lv);
            }

            if (CharacterAnimator == null)
            {
                if (CharacterModel != null) CharacterAnimator = CharacterModel.GetComponentInChildren<Animator>(true);
                if (CharacterAnimator == null) CharacterAnimator = GetComponentInChildren<Animator>(true);
            }
            _animator = CharacterAnimator;
            if (CharacterSprite == null)
            {
                if (CharacterModel != null) CharacterSprite = CharacterModel.GetComponentInChildren<SpriteRenderer>(true);
                if (CharacterSprite == null) CharacterSprite = GetComponentInChildren<SpriteRenderer>(true);
            }
            if (CameraTarget == null)
            {
                CameraTarget = new GameObject("CameraTarget");
                CameraTarget.transform.SetParent(transform);
                CameraTarget.transform.localPosition = Vector3.zero;
            }

            HookHealth();
            _initialized = true;
        }

        /// <summary>Looks up the character's components (again when an ability is added later).</summary>
        protected virtual void GrabComponents()
        {
            Health = GetComponent<Health>();
            CharacterHandleWeapon = GetComponent<CharacterHandleWeapon>();
            CharacterInventory = GetComponent<CharacterInventory>();
            CharacterArtifact = GetComponent<CharacterArtifact>();
            CharacterSkill = GetComponent<CharacterSkill>();
            CharacterDebuff = GetComponent<CharacterDebuff2D>();
            CharacterCharge = GetComponent<CharacterCharge2D>();
            CharacterAutoAiming = GetComponent<CharacterAutoAiming2D>();
            CharacterMovement = GetComponent<CharacterMovement>();
            CharacterJump = GetComponent<CharacterJump2D>();
            Orientation2D = GetComponent<CharacterOrientation2D>();
            Controller = GetComponent<TopDownController>();
        }

        /// <summary>Called by an ability on its Initialization: one added after Awake joins the list.</summary>
        internal void RegisterAbility(CharacterAbility ability)
        {
            if (System.Array.IndexOf(_characterAbilities, ability) >= 0) return;
            GrabComponents();
            HookHealth();
            CacheAbilities();
            if (System.Array.IndexOf(_characterAbilities, ability) < 0)
                _characterAbilities = _characterAbilities.Concat(new[] { ability }).ToArray();
        }

        /// <summary>The abilities on this object and on its children (those whose nearest Character is this one).</summary>
        protected virtual void CacheAbilities()
        {
            _characterAbilities = GetComponentsInChildren<CharacterAbility>(true)
                .Where(a => a.gameObject == gameObject || a.GetComponentInParent<Character>() == this)
                .ToArray();
        }

        protected virtual void HookHealth()
        {
            if (_hookedHealth == Health) return;
            UnhookHealth();
            if (Health == null) return;
            Health.OnHit += OnHit;
            Health.OnDeath += OnDeath;
            Health.OnRevive += OnRevive;
            _hookedHealth = Health;
        }

        protected virtual void UnhookHealth()
        {
            if (ReferenceEquals(_hookedHealth, null)) return;
            _hookedHealth.OnHit -= OnHit;
            _hookedHealth.OnDeath -= OnDeath;
            _hookedHealth.OnRevive -= OnRevive;
            _hookedHealth = null;
        }

        protected virtual void OnDestroy() => UnhookHealth();

        // Frame loop --------------------------------------------------------------------------
        /// <summary>Each frame: input and early processing, processing, late processing of every enabled,
        /// initialized and permitted ability, then the animator update.</summary>
        protected virtual void Update()
        {
            if (!_initialized) return;
            if (_eliteHealthPending && Health != null)
            {
                // Health sets its starting values in its own Start: the elite bonus goes on top of them.
                _eliteHealthPending = false;
                Health.InitializationToElite();
            }

            var abilities = _characterAbilities;
            foreach (var ability in abilities)
                if (Runs(ability)) { ability.InternalHandleInput(); ability.EarlyProcessAbility(); }
            foreach (var ability in abilities)
                if (Runs(ability)) ability.ProcessAbility();
            foreach (var ability in abilities)
                if (Runs(ability)) ability.LateProcessAbility();
            UpdateAnimators();
        }

        protected static bool Runs(CharacterAbility ability) =>
            ability != null && ability.enabled && ability.AbilityInitialized && ability.AbilityPermitted;

        protected virtual void UpdateAnimators()
        {
            if (_animator == null) return;
            foreach (var ability in _characterAbilities)
                if (ability != null && ability.enabled && ability.AbilityInitialized) ability.UpdateAnimator();
        }

        // Health callbacks ----------------------------------------------------------------------
        /// <summary>Health.OnHit: every ability gets OnHit (CharacterArtifact and CharacterSkill raise their hit triggers).</summary>
        protected virtual void OnHit()
        {
            foreach (var ability in _characterAbilities.ToArray())
                if (ability != null) ability.InternalOnHit();
        }

        protected virtual void OnDeath()
        {
            foreach (var ability in _characterAbilities.ToArray())
                if (ability != null) ability.InternalOnDeath();
        }

        protected virtual void OnRevive()
        {
            foreach (var ability in _characterAbilities.ToArray())
                if (ability != null) ability.InternalOnRespawn();
        }

        // Public API ----------------------------------------------------------------------------
        /// <summary>Called on death: stops the movement and resets every ability.</summary>
        public virtual void Reset()
        {
            if (MovementState != null) MovementState.ChangeState(CharacterStates.MovementStates.Idle);
            if (Controller != null) Controller.SetMovement(Vector3.zero);
            foreach (var ability in _characterAbilities)
                if (ability != null) ability.ResetAbility();
        }

        /// <summary>Saves the character's health and armor (Health.Save).</summary>
        public virtual void Save()
        {
            if (Health != null) Health.Save();
        }

        /// <summary>Brings a dead player back where it stands: reactivates it, revives its Health
        /// (full health, condition Normal) and resets its movement.</summary>
        public virtual void Respawn()
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            EnsureInitialized();
            if (Controller != null)
            {
                Controller.enabled = true;
                Controller.Reset();
            }
            if (Health != null) Health.Revive();
            ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
            MovementState.ChangeState(CharacterStates.MovementStates.Idle);
        }

        /// <summary>Marks (or unmarks) this character as an auto-aiming target.</summary>
        public virtual void OnTarget(bool state) => Targeted = state;

        /// <summary>Makes this enemy an elite: its AIBrain is flagged elite and its health is multiplied
        /// by Health.InitializationToElite once Health has set its starting values.</summary>
        public virtual void InitializationToElite()
        {
            if (IsElite) return;
            IsElite = true;
            var brain = GetComponent<AIBrain>();
            if (brain != null) brain.IsElite = true;
            _eliteHealthPending = true;
        }
    }
}
