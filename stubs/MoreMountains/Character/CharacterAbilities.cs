// Stand-in for the TopDownEngine character abilities that src/ uses and does not hold:
// CharacterMovement, CharacterOrientation2D, CharacterOrientation3D, CharacterDash2D, CharacterJump2D
// and CharacterPause. They move the character through its TopDownController (no physics).
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>Walks the character: the player's joystick (InputManager.PrimaryMovement, unless
    /// InputManager.InputBlock) or the AI's SetMovement calls, times the speed, go to the controller.</summary>
    public class CharacterMovement : CharacterAbility
    {
        [Header("Speed")]
        /// the base walk speed, in units per second
        public float WalkSpeed = 6f;

        float? movementSpeed;
        /// <summary>The current base speed (AI actions swap it); WalkSpeed until set.</summary>
        public float MovementSpeed { get => movementSpeed ?? WalkSpeed; set => movementSpeed = value; }
        /// <summary>The inspector walk speed, before any change.</summary>
        public float OriginalWalkSpeed => WalkSpeed;
        /// <summary>Multiplies the speed: terrain and skills add or remove fractions of it.</summary>
        public float MovementSpeedRatio { get; set; } = 1f;
        /// <summary>True while something else moves the character (A* path): the input is not applied
        /// and the character counts as walking.</summary>
        public bool ForceMoving { get; set; }
        /// <summary>The speed in use now: MovementSpeed x MovementSpeedRatio x (1 + the artifacts'
        /// movement bonus for the current weapon's type).</summary>
        public float TempWalkSpeed => MovementSpeed * MovementSpeedRatio * (1f + WeaponMovementBonus());
        /// <summary>True while a freeze effect holds the character.</summary>
        public bool Frozen => freezeEffect != null && freezeEffect.gameObject.activeInHierarchy;

        protected float _horizontalMovement;
        protected float _verticalMovement;
        FxBase freezeEffect;

        public virtual void SetMovement(Vector2 movement)
        {
            _horizontalMovement = movement.x;
            _verticalMovement = movement.y;
        }
        public virtual void SetHorizontalMovement(float value) => _horizontalMovement = value;
        public virtual void SetVerticalMovement(float value) => _verticalMovement = value;

        /// <summary>Holds the character still for as long as the effect stays active.</summary>
        public virtual void Freeze(FxBase effect) => freezeEffect = effect;

        protected override void HandleInput()
        {
            var movement = InputManager.InputBlock ? Vector2.zero : _inputManager.PrimaryMovement;
            SetMovement(movement);
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            if (_controller == null) return;
            if (freezeEffect != null && !Frozen) freezeEffect = null;

            bool stopped = _condition != null && (_condition.CurrentState == CharacterStates.CharacterConditions.Dead
                || _condition.CurrentState == CharacterStates.CharacterConditions.Paused);
            if (ForceMoving)
            {
                SetWalking(true);
                return;
            }
            if (stopped || Frozen)
            {
                _controller.SetMovement(Vector3.zero);
                SetWalking(false);
                return;
            }
            var input = new Vector2(_horizontalMovement, _verticalMovement);
            if (input.sqrMagnitude > 1f) input = input.normalized;
            _controller.SetMovement((Vector3)input * TempWalkSpeed);
            SetWalking(input != Vector2.zero);
        }

        /// <summary>Idle and Walking follow the movement; the other states belong to other abilities.</summary>
        protected virtual void SetWalking(bool walking)
        {
            if (_movement == null) return;
            var state = _movement.CurrentState;
            if (state != CharacterStates.MovementStates.Idle && state != CharacterStates.MovementStates.Walking) return;
            var wanted = walking ? CharacterStates.MovementStates.Walking : CharacterStates.MovementStates.Idle;
            if (state != wanted) _movement.ChangeState(wanted);
        }

        public override void ResetAbility()
        {
            _horizontalMovement = 0f;
            _verticalMovement = 0f;
            ForceMoving = false;
            if (_controller != null) _controller.SetMovement(Vector3.zero);
        }

        /// <summary>CharacterArtifact.MovementSpeedList entry for the type of the weapon in hand.</summary>
        protected virtual float WeaponMovementBonus()
        {
            var artifact = _character != null ? _character.CharacterArtifact : null;
            var inventory = _character != null ? _character.CharacterInventory : null;
            if (artifact == null || artifact.MovementSpeedList == null || inventory == null || inventory.WeaponInventory == null) return 0f;
            var content = inventory.WeaponInventory.Content;
            if (content == null) return 0f;
            var weapon = content.ElementAtOrDefault(inventory.weaponIndex) as InventoryWeapon;
            if (weapon == null) return 0f;
            int type = (int)weapon.weaponType;
            return type >= 0 && type < artifact.MovementSpeedList.Length ? artifact.MovementSpeedList[type] : 0f;
        }
    }

    /// <summary>Faces the character left or right along its movement and flips its model.</summary>
    public class CharacterOrientation2D : CharacterAbility
    {
        public bool IsFacingRight { get; set; } = true;

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            if (_controller == null) return;
            float x = _controller.CurrentDirection.x;
            if (x > 0.01f) Face(true);
            else if (x < -0.01f) Face(false);
        }

        /// <summary>Turns the character and mirrors its model on X.</summary>
        public virtual void Face(bool right)
        {
            IsFacingRight = right;
            if (_character == null || _character.CharacterModel == null) return;
            var model = _character.CharacterModel.transform;
            var scale = model.localScale;
            scale.x = Mathf.Abs(scale.x) * (right ? 1f : -1f);
            model.localScale = scale;
        }
    }

    /// <summary>Holds the direction and angles the model faces (used by the cone of vision).</summary>
    public class CharacterOrientation3D : CharacterAbility
    {
        public Vector3 ModelDirection { get; set; } = Vector3.forward;
        public Vector3 ModelAngles { get; set; }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            if (_controller == null || _controller.CurrentDirection == Vector3.zero) return;
            ModelDirection = _controller.CurrentDirection;
            ModelAngles = new Vector3(0f, Mathf.Atan2(ModelDirection.x, ModelDirection.z) * Mathf.Rad2Deg, 0f);
        }
    }

    /// <summary>Dodges: on the dash button the character moves DashDistance in DashDuration along its
    /// movement (or facing) direction, then waits DashCooldown. A player's UI gets DashStart and the
    /// cooldown fill (UpdateDashMask, 0 to 1).</summary>
    public class CharacterDash2D : CharacterAbility
    {
        [Header("Dash")]
        public float DashDistance = 3f;
        public float DashDuration = 0.2f;
        public float DashCooldown = 1f;

        /// <summary>True while dashing.</summary>
        public bool _dashing;

        protected float _dashTimer;
        protected float _cooldownLeft;
        protected Vector3 _dashDirection;

        protected override void HandleInput()
        {
            if (_inputManager.DashButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) DashStart();
        }

        public virtual void DashStart()
        {
            if (!AbilityPermitted || _dashing || _cooldownLeft > 0f || InputManager.AttackDashJumpBlock) return;
            if (_condition != null && _condition.CurrentState != CharacterStates.CharacterConditions.Normal) return;
            if (_controller == null) return;

            _dashDirection = _controller.CurrentDirection;
            if (_dashDirection == Vector3.zero)
                _dashDirection = _character != null && _character.Orientation2D != null && !_character.Orientation2D.IsFacingRight ? Vector3.left : Vector3.right;
            _dashing = true;
            _dashTimer = 0f;
            _cooldownLeft = DashCooldown;
            if (_movement != null) _movement.ChangeState(CharacterStates.MovementStates.Dashing);
            _controller.FreeMovement = false;
            PlayAbilityStartFeedbacks();
            if (IsPlayer) Singleton<UINotify>.Get().SendNotification(UIEvent.DashStart);
        }

        public virtual void DashStop()
        {
            if (!_dashing) return;
            _dashing = false;
            if (_controller != null) _controller.FreeMovement = true;
            if (_movement != null && _movement.CurrentState == CharacterStates.MovementStates.Dashing)
                _movement.ChangeState(CharacterStates.MovementStates.Idle);
            StopStartFeedbacks();
            PlayAbilityStopFeedbacks();
        }

        protected virtual void FixedUpdate()
        {
            if (!_dashing) return;
            if (DashDuration <= 0f || _dashTimer >= DashDuration) { DashStop(); return; }
            float step = Mathf.Min(Time.deltaTime, DashDuration - _dashTimer);
            _dashTimer += step;
            _controller.MovePosition(transform.position + _dashDirection * (DashDistance / DashDuration) * step);
            if (_dashTimer >= DashDuration) DashStop();
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            if (_cooldownLeft <= 0f) return;
            _cooldownLeft = Mathf.Max(0f, _cooldownLeft - Time.deltaTime);
            if (IsPlayer)
                Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateDashMask, DashCooldown > 0f ? 1f - _cooldownLeft / DashCooldown : 1f);
        }

        public override void ResetAbility() => DashStop();

        protected bool IsPlayer => _character != null && _character.CharacterType == Character.CharacterTypes.Player;
    }

    /// <summary>A top-down hop: for JumpDuration the character is Jumping with its collisions off.</summary>
    public class CharacterJump2D : CharacterAbility
    {
        [Header("Jump")]
        public float JumpDuration = 0.5f;

        /// <summary>True while jumping.</summary>
        public bool _jumping;
        protected float _jumpTimer;

        public virtual void JumpStart()
        {
            if (!AbilityPermitted || _jumping) return;
            if (_condition != null && _condition.CurrentState != CharacterStates.CharacterConditions.Normal) return;
            _jumping = true;
            _jumpTimer = 0f;
            if (_movement != null) _movement.ChangeState(CharacterStates.MovementStates.Jumping);
            if (_controller != null) _controller.CollisionsOff();
            PlayAbilityStartFeedbacks();
        }

        public virtual void JumpStop()
        {
            if (!_jumping) return;
            _jumping = false;
            if (_controller != null) _controller.CollisionsOn();
            if (_movement != null && _movement.CurrentState == CharacterStates.MovementStates.Jumping)
                _movement.ChangeState(CharacterStates.MovementStates.Idle);
            PlayAbilityStopFeedbacks();
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            if (!_jumping) return;
            _jumpTimer += Time.deltaTime;
            if (_jumpTimer >= JumpDuration) JumpStop();
        }

        public override void ResetAbility() => JumpStop();
    }

    /// <summary>Pauses the character: its other abilities stop (AbilityPermitted off), it stands
    /// still and its condition is Paused until UnPauseCharacter.</summary>
    public class CharacterPause : CharacterAbility
    {
        readonly Dictionary<CharacterAbility, bool> permittedBeforePause = new Dictionary<CharacterAbility, bool>();

        public bool CharacterPaused { get; protected set; }

        public virtual void PauseCharacter()
        {
            if (CharacterPaused) return;
            CharacterPaused = true;
            permittedBeforePause.Clear();
            var owner = _character != null ? _character.gameObject : gameObject;
            foreach (var ability in owner.GetComponentsInChildren<CharacterAbility>(true))
            {
                if (ability == this) continue;
                permittedBeforePause[ability] = ability.AbilityPermitted;
                ability.AbilityPermitted = false;
            }
            if (_controller != null) _controller.SetMovement(Vector3.zero);
            if (_condition != null && _condition.CurrentState == CharacterStates.CharacterConditions.Normal)
                _condition.ChangeState(CharacterStates.CharacterConditions.Paused);
        }

        public virtual void UnPauseCharacter()
        {
            if (!CharacterPaused) return;
            CharacterPaused = false;
            foreach (var pair in permittedBeforePause)
                if (pair.Key != null) pair.Key.AbilityPermitted = pair.Value;
            permittedBeforePause.Clear();
            if (_condition != null && _condition.CurrentState == CharacterStates.CharacterConditions.Paused)
                _condition.ChangeState(CharacterStates.CharacterConditions.Normal);
        }
    }
}
