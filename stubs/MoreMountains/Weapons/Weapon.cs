// Stand-in for the TopDownEngine weapon classes (MoreMountains.TopDownEngine), as this project
// extended them: Weapon (input -> state machine -> use, delay between uses, the no-ammo fallback,
// artifact and skill ratios), ProjectileWeapon (fires pooled bullets), MeleeWeapon (strikes what is
// within reach), WeaponAim (script or movement aiming) and WeaponAmmo (one magazine that can be
// refilled).
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// A weapon. WeaponInputStart holds the trigger: the weapon goes Start -> Use, fires
    /// (CaseWeaponUse, or CaseWeaponNoAmmoUse with an empty magazine), waits TimeBetweenUses in
    /// WeaponDelayBetweenUses (counted on Time.deltaTime in Update), and fires again while the
    /// trigger is held; WeaponInputStop / TurnWeaponOff release it and the weapon stops and idles.
    /// </summary>
    public class Weapon : MonoBehaviour
    {
        public enum WeaponStates
        {
            WeaponIdle,
            WeaponStart,
            WeaponUse,
            WeaponDelayBetweenUses,
            WeaponStop,
            WeaponWait,
            ProjectileWeaponDelaySpawnFx,
            WeaponContinuousAttacking
        }

        /// <summary>The CharacterArtifact per-type list slot this weapon reads (UpdateArtifact).</summary>
        [Header("Type")]
        public InventoryWeapon.WeaponTypes WeaponType;
        public bool SkillWeapon;

        [Header("Damage")]
        public int DamageCaused = 10;
        public int OriginalDamageCaused;
        public float DamageCausedRatio;
        public float SkillDamageCausedRatio = 1f;
        public float NoAmmoDamageCausedRatio = 1f;
        /// <summary>Critical chance in percent (0-100).</summary>
        public float CriticalRate;
        /// <summary>Bonus over the base x2 critical damage (0.5 makes a critical hit deal x2.5).</summary>
        public float CriticalDamageRate;
        public float ExtraKnockbackForce;
        public bool QuantumEntanglement;

        [Header("Timing")]
        public float TimeBetweenUses = 0.5f;
        public float OriginalTimeBetweenUses;
        public float AttackSpeedRatio;
        public float NoAmmoAttackSpeedRatio = 1f;
        public float TimeDelaySpawnFx;
        public float BulletSpeed = 1f;

        [Header("Spawn")]
        public Vector3 ProjectileSpawnOffset = Vector3.zero;
        public bool FlipWeaponOnCharacterFlip = true;
        public bool Flipped;
        public Vector3 SpawnPosition;
        public bool NeedLauncher;
        public ND_VariaBULLET.BasePattern[] FireScripts;
        public bool SplitShot;

        [Header("Artifact bullets")]
        public bool FlipBullet;
        public float FlipBulletRatio;
        public bool FourDirectionsBullet;
        public float FourDirectionsBulletRatio;
        public bool BackwardSectorBullet;
        public float BackwardSectorBulletRatio;
        public bool ForwardSectorBullet;
        public float ForwardSectorBulletRatio;
        public bool WrenchBullet;
        /// <summary>Chance in percent (0-100).</summary>
        public float WrenchBulletRatio;
        public float WrenchBulletDamage;
        public GameObject WrenchBulletFx;
        public bool BigBullet;
        /// <summary>Chance in percent (0-100).</summary>
        public float BigBulletRatio;

        [Header("Feedbacks")]
        public MMFeedbacks WeaponUsedMMFeedback;
        public MMFeedbacks WeaponStopMMFeedback;

        public Character Owner { get; protected set; }
        public CharacterHandleWeapon CharacterHandleWeapon { get; set; }
        public WeaponAmmo WeaponAmmo { get; set; }
        public MMStateMachine<WeaponStates> WeaponState;

        public WeaponAim _aimableWeapon;
        protected Vector3 _flippedProjectileSpawnOffset;
        protected float _delayBetweenUsesCounter;
        protected float _delaySpawnFxCounter;
        protected bool _triggerHeld;
        protected bool _initialized;
        // The inspector values the artifact bonuses add to; serialized so a copied weapon keeps them.
        [SerializeField] protected bool _baseStored;
        [SerializeField] protected float _baseCriticalRate, _baseCriticalDamageRate, _baseKnockbackForce;

        protected virtual void Start()
        {
            if (!_initialized) Initialization();
        }

        /// <summary>Creates the state machine (idle), finds the aim and ammo components, keeps the
        /// inspector damage and delay as the originals and applies the owner's artifacts.</summary>
        public virtual void Initialization()
        {
            if (WeaponState == null) WeaponState = new MMStateMachine<WeaponStates>(gameObject, true);
            WeaponState.ChangeState(WeaponStates.WeaponIdle);
            _triggerHeld = false;
            if (_aimableWeapon == null) _aimableWeapon = GetComponent<WeaponAim>();
            if (WeaponAmmo == null) WeaponAmmo = GetComponent<WeaponAmmo>();
            if (!_baseStored)
            {
                _baseStored = true;
                if (OriginalDamageCaused == 0) OriginalDamageCaused = DamageCaused;
                if (OriginalTimeBetweenUses == 0f) OriginalTimeBetweenUses = TimeBetweenUses;
                _baseCriticalRate = CriticalRate;
                _baseCriticalDamageRate = CriticalDamageRate;
                _baseKnockbackForce = ExtraKnockbackForce;
            }
            _flippedProjectileSpawnOffset = ProjectileSpawnOffset;
            _flippedProjectileSpawnOffset.y = -_flippedProjectileSpawnOffset.y;
            _initialized = true;
            UpdateArtifact();
            WeaponAmmo?.NotifyAmmo();
        }

        public virtual void SetOwner(Character newOwner, CharacterHandleWeapon handleWeapon)
        {
            Owner = newOwner;
            CharacterHandleWeapon = handleWeapon;
        }

        public virtual void InitializeAnimatorParameters() { }

        // Input ------------------------------------------------------------------------------
        /// <summary>Holds the trigger; an idle weapon starts.</summary>
        public virtual void WeaponInputStart()
        {
            _triggerHeld = true;
            if (WeaponState != null && (WeaponState.CurrentState == WeaponStates.WeaponIdle || WeaponState.CurrentState == WeaponStates.WeaponWait))
                TurnWeaponOn();
        }

        /// <summary>Releases the trigger.</summary>
        public virtual void WeaponInputStop() => TurnWeaponOff();

        public virtual void TurnWeaponOn()
        {
            _triggerHeld = true;
            WeaponState?.ChangeState(WeaponStates.WeaponStart);
        }

        /// <summary>Releases the trigger. A weapon that is firing stops now; one waiting out its
        /// delay between uses (or a delayed shot) finishes the wait first, then stops.</summary>
        public virtual void TurnWeaponOff()
        {
            _triggerHeld = false;
            if (WeaponState == null) return;
            var state = WeaponState.CurrentState;
            if (state == WeaponStates.WeaponStart || state == WeaponStates.WeaponUse || state == WeaponStates.WeaponContinuousAttacking)
                WeaponState.ChangeState(WeaponStates.WeaponStop);
        }

        /// <summary>Asks for one shot now, unless the weapon is waiting out its delay.</summary>
        public virtual void ShootRequest()
        {
            if (WeaponState == null) return;
            var state = WeaponState.CurrentState;
            if (state == WeaponStates.WeaponDelayBetweenUses || state == WeaponStates.ProjectileWeaponDelaySpawnFx) return;
            WeaponState.ChangeState(WeaponStates.WeaponUse);
        }

        // State machine --------------------------------------------------------------------------
        protected virtual void Update()
        {
            if (WeaponState == null) return;
            switch (WeaponState.CurrentState)
            {
                case WeaponStates.WeaponIdle: CaseWeaponIdle(); break;
                case WeaponStates.WeaponStart: CaseWeaponStart(); break;
                case WeaponStates.WeaponUse: ProcessWeaponUse(); break;
                case WeaponStates.WeaponDelayBetweenUses: CaseWeaponDelayBetweenUses(); break;
                case WeaponStates.ProjectileWeaponDelaySpawnFx: CaseWeaponDelaySpawnFx(); break;
                case WeaponStates.WeaponStop: CaseWeaponStop(); break;
            }
        }

        protected virtual void LateUpdate() { }

        public virtual void CaseWeaponIdle() { }

        /// <summary>Starting fires the first shot in the same frame.</summary>
        public virtual void CaseWeaponStart()
        {
            ShootRequest();
            if (WeaponState.CurrentState == WeaponStates.WeaponUse) ProcessWeaponUse();
        }

        /// <summary>The use state: CaseWeaponUse, or CaseWeaponNoAmmoUse with an empty magazine.</summary>
        protected virtual void ProcessWeaponUse()
        {
            if (WeaponAmmo != null && !WeaponAmmo.EnoughAmmoToFire()) CaseWeaponNoAmmoUse();
            else CaseWeaponUse();
        }

        /// <summary>Fires once and waits TimeBetweenUses.</summary>
        public virtual void CaseWeaponUse()
        {
            WeaponUse();
            _delayBetweenUsesCounter = TimeBetweenUses;
            WeaponState.ChangeState(WeaponStates.WeaponDelayBetweenUses);
        }

        /// <summary>With an empty magazine a plain weapon does not fire: it stops.</summary>
        public virtual void CaseWeaponNoAmmoUse()
        {
            _triggerHeld = false;
            WeaponState.ChangeState(WeaponStates.WeaponStop);
        }

        public virtual void CaseWeaponDelayBetweenUses()
        {
            _delayBetweenUsesCounter -= Time.deltaTime;
            if (_delayBetweenUsesCounter > 1e-4f) return;
            if (_triggerHeld)
            {
                WeaponState.ChangeState(WeaponStates.WeaponUse);
                ProcessWeaponUse();
            }
            else WeaponState.ChangeState(WeaponStates.WeaponStop);
        }

        /// <summary>The shot whose effect was delayed by TimeDelaySpawnFx goes out when the delay ends.</summary>
        public virtual void CaseWeaponDelaySpawnFx()
        {
            _delaySpawnFxCounter -= Time.deltaTime;
            if (_delaySpawnFxCounter > 1e-4f) return;
            WeaponUse();
            _delayBetweenUsesCounter = TimeBetweenUses;
            WeaponState.ChangeState(WeaponStates.WeaponDelayBetweenUses);
        }

        /// <summary>Stops the weapon (releases the trigger, runs WeaponStop) and idles.</summary>
        public virtual void CaseWeaponStop()
        {
            _triggerHeld = false;
            WeaponStop();
            WeaponState?.ChangeState(WeaponStates.WeaponIdle);
        }

        /// <summary>One use: spends a round from the magazine when there is one.</summary>
        public virtual void WeaponUse()
        {
            if (WeaponAmmo != null && !SkillWeapon) WeaponAmmo.ConsumeAmmo();
        }

        public virtual void WeaponStop()
        {
            if (WeaponStopMMFeedback != null) WeaponStopMMFeedback.PlayFeedbacks();
        }

        // Spawn and ratios ----------------------------------------------------------------------
        /// <summary>SpawnPosition = the weapon's position plus its rotated spawn offset (mirrored on y
        /// when the weapon is flipped).</summary>
        public virtual void DetermineSpawnPosition()
        {
            var offset = Flipped && FlipWeaponOnCharacterFlip ? _flippedProjectileSpawnOffset : ProjectileSpawnOffset;
            SpawnPosition = transform.position + transform.rotation * offset;
        }

        /// <summary>DamageCaused and TimeBetweenUses from the originals and the current ratios.</summary>
        public virtual void UpdateDamageCaused()
        {
            float handleRatio = CharacterHandleWeapon != null ? CharacterHandleWeapon.DamageCausedRatio : 0f;
            DamageCaused = Mathf.RoundToInt(OriginalDamageCaused * (1f + DamageCausedRatio + handleRatio) * SkillDamageCausedRatio);
            TimeBetweenUses = OriginalTimeBetweenUses * (1f - AttackSpeedRatio);
        }

        /// <summary>Reads the owner's CharacterArtifact: this weapon type's slot of the per-type stat
        /// lists and the artifact bullet flags, then recomputes the damage.</summary>
        public virtual void UpdateArtifact()
        {
            var artifact = Owner != null ? Owner.CharacterArtifact : null;
            if (artifact != null)
            {
                int i = (int)WeaponType;
                DamageCausedRatio = Slot(artifact.DamageList, i);
                AttackSpeedRatio = Slot(artifact.AttackSpeedList, i);
                BulletSpeed = 1f + Slot(artifact.BulletSpeedList, i);
                CriticalRate = _baseCriticalRate + Slot(artifact.CriticalRateList, i) * 100f;
                CriticalDamageRate = _baseCriticalDamageRate + Slot(artifact.CriticalDamageRateList, i);
                ExtraKnockbackForce = _baseKnockbackForce + Slot(artifact.KnockbackForceList, i);
                if (WeaponAmmo != null) WeaponAmmo.ApplyMagazineRatio(Slot(artifact.MagazineSizeList, i) + ES3.Load<float>("ExtraMagazine", 0f));

                FlipBullet = artifact.FlipBullet;
                FlipBulletRatio = artifact.FlipBulletRatio;
                FourDirectionsBullet = artifact.FourDirectionsBullet;
                FourDirectionsBulletRatio = artifact.FourDirectionsBulletRatio;
                BackwardSectorBullet = artifact.BackwardSectorBullet;
                BackwardSectorBulletRatio = artifact.BackwardSectorBulletRatio;
                ForwardSectorBullet = artifact.ForwardSectorBullet;
                ForwardSectorBulletRatio = artifact.ForwardSectorBulletRatio;
                WrenchBullet = artifact.WrenchBullet;
                WrenchBulletDamage = artifact.WrenchBulletDamage;
                BigBullet = artifact.BigBullet;
            }
            UpdateDamageCaused();
        }

        static float Slot(float[] list, int i) => list != null && i >= 0 && i < list.Length ? list[i] : 0f;
    }

    /// <summary>
    /// A weapon that fires projectiles: each use spawns the level's plain bullet from its GamePool at
    /// SpawnPosition, flying along the weapon's aim (its right axis) at the bullet's speed x
    /// BulletSpeed and carrying the weapon's damage, critical and knockback; it spares its shooter.
    /// </summary>
    public class ProjectileWeapon : Weapon
    {
        public override void WeaponUse()
        {
            base.WeaponUse();
            DetermineSpawnPosition();
            SpawnProjectile(SpawnPosition);
        }

        public virtual GameObject SpawnProjectile(Vector3 spawnPosition)
        {
            var bullet = MMSingleton<LevelManager>.Instance.GamePool.Spawn("prefab_bullet_00_00").gameObject;
            bullet.transform.position = spawnPosition;
            var projectile = bullet.GetComponent<Projectile>();
            projectile.SetWeapon(this, 1f);
            projectile.Speed = projectile.OriginalSpeed * BulletSpeed;
            if (Owner != null) projectile.SetOwner(Owner.gameObject, false);
            projectile.SetDirection(transform.right, transform.rotation);
            return bullet;
        }
    }

    /// <summary>
    /// A weapon that strikes: each use makes its damage area (once), a DamageOnTouch with
    /// IsMeleeAttack carrying the weapon's damage, critical and knockback and sparing its wielder,
    /// AreaOffset ahead along the weapon's aim; every Health whose collider lies within AreaRadius of
    /// it is struck once (the engine stand-in raises no trigger, so the strike touches them itself).
    /// </summary>
    public class MeleeWeapon : Weapon
    {
        public float AreaOffset = 1f;
        public float AreaRadius = 1.5f;

        protected DamageOnTouch _damageArea;

        public override void WeaponUse()
        {
            base.WeaponUse();
            if (_damageArea == null)
            {
                _damageArea = new GameObject("MeleeDamageArea").AddComponent<DamageOnTouch>();
                _damageArea.transform.SetParent(transform);
                _damageArea.IsMeleeAttack = true;
                _damageArea.SetOwner(Owner.gameObject, false);
            }
            _damageArea.transform.position = transform.position + transform.right * AreaOffset;
            _damageArea.SetWeapon(this, 1f);
            var struck = new HashSet<Health>();
            foreach (var collider in FindObjectsOfType<Collider2D>())
                if (Vector2.Distance(collider.transform.position, _damageArea.transform.position) <= AreaRadius
                    && collider.GetComponentInParent<Health>() is Health health && struck.Add(health))
                    _damageArea.OnTriggerEnter2D(collider);
        }
    }

    /// <summary>
    /// Aims its weapon: by script (SetCurrentAim) or, with PrimaryMovement, along the owner's
    /// movement direction. A player's InputManager.WeaponForcedMode overrides AimControl. The
    /// weapon turns about z to CurrentAngleAbsolute (degrees).
    /// </summary>
    public class WeaponAim : MonoBehaviour
    {
        public enum AimControls { Off, PrimaryMovement, Script }

        public AimControls AimControl = AimControls.PrimaryMovement;
        public Vector3 CurrentAim { get; protected set; } = Vector3.right;
        public float CurrentAngle { get; protected set; }
        public float CurrentAngleAbsolute { get; protected set; }

        protected Weapon _weapon;

        protected Weapon AimedWeapon => _weapon != null ? _weapon : (_weapon = GetComponent<Weapon>());

        /// <summary>The control in force: the owner's InputManager.WeaponForcedMode, else AimControl.</summary>
        protected AimControls Control
        {
            get
            {
                var input = AimedWeapon != null && _weapon.Owner != null ? _weapon.Owner.LinkedInputManager : null;
                return input != null ? input.WeaponForcedMode : AimControl;
            }
        }

        public virtual void SetCurrentAim(Vector3 newAim)
        {
            if (Control == AimControls.Off || newAim.sqrMagnitude < 1e-8f) return;
            CurrentAim = newAim;
            CurrentAngle = Mathf.Atan2(newAim.y, newAim.x) * Mathf.Rad2Deg;
            CurrentAngleAbsolute = CurrentAngle;
            transform.rotation = Quaternion.Euler(0f, 0f, CurrentAngle);
        }

        protected virtual void Update()
        {
            if (AimedWeapon == null || _weapon.Owner == null || Control != AimControls.PrimaryMovement) return;
            var controller = _weapon.Owner.Controller;
            if (controller != null && controller.CurrentDirection.sqrMagnitude > 1e-4f) SetCurrentAim(controller.CurrentDirection);
        }
    }

    /// <summary>
    /// The weapon's magazine: CurrentAmmoAvailable rounds out of MaxAmmo. Each use spends one; an
    /// empty magazine makes the weapon fall back to CaseWeaponNoAmmoUse. A player's weapon shows
    /// its count on the game view.
    /// </summary>
    public class WeaponAmmo : MonoBehaviour
    {
        public int MaxAmmo = 30;
        public int CurrentAmmoAvailable = 30;

        protected Weapon _weapon;
        [SerializeField] protected int _baseMaxAmmo = -1;

        public virtual bool EnoughAmmoToFire() => CurrentAmmoAvailable > 0;

        public virtual void ConsumeAmmo()
        {
            if (CurrentAmmoAvailable <= 0) return;
            CurrentAmmoAvailable--;
            NotifyAmmo();
        }

        /// <summary>Adds ratio x MaxAmmo rounds (rounded up), up to MaxAmmo: 0.5 gives half a
        /// magazine, 1 (or more) a full one.</summary>
        public virtual void FillAmmo(float ratio)
        {
            if (ratio <= 0f) return;
            CurrentAmmoAvailable = Mathf.Min(MaxAmmo, CurrentAmmoAvailable + Mathf.CeilToInt(MaxAmmo * ratio));
            NotifyAmmo();
        }

        public virtual void FillAmmoToFull()
        {
            CurrentAmmoAvailable = MaxAmmo;
            NotifyAmmo();
        }

        /// <summary>MaxAmmo = the inspector magazine x (1 + ratio) (artifact magazine bonus).</summary>
        internal void ApplyMagazineRatio(float ratio)
        {
            if (_baseMaxAmmo < 0) _baseMaxAmmo = MaxAmmo;
            MaxAmmo = Mathf.Max(0, Mathf.RoundToInt(_baseMaxAmmo * (1f + ratio)));
            if (CurrentAmmoAvailable > MaxAmmo) CurrentAmmoAvailable = MaxAmmo;
        }

        /// <summary>Sends the count to the game view when this is the weapon in the player's hand.</summary>
        internal void NotifyAmmo()
        {
            if (_weapon == null) _weapon = GetComponent<Weapon>();
            if (_weapon == null || _weapon.SkillWeapon || _weapon.Owner == null || _weapon.Owner.CharacterType != Character.CharacterTypes.Player) return;
            if (_weapon.CharacterHandleWeapon == null || _weapon.CharacterHandleWeapon.CurrentWeapon != _weapon) return;
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateFirstWeaponAmmo, CurrentAmmoAvailable, MaxAmmo);
        }
    }
}
