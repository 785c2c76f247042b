// Stand-in for the TopDownEngine Projectile and DamageOnTouch (MoreMountains.TopDownEngine), as
// this project extended them: a projectile flies along Direction at Speed and carries its weapon's
// damage; DamageOnTouch hurts the Health it touches (the engine stand-in raises no trigger, so the
// trigger handlers run when something calls them).
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Moves along Direction at Speed (units per second) every FixedUpdate. SetWeapon copies the
    /// weapon's damage to the DamageOnTouch on the same object; SetOwner names the shooter.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public float Speed = 10f;
        /// <summary>The speed the weapon's BulletSpeed scales; taken from Speed on Awake when unset.</summary>
        public float OriginalSpeed;
        public Vector3 Direction = Vector3.zero;

        protected Rigidbody2D _rigidBody2D;
        protected DamageOnTouch _damageOnTouch;
        protected Weapon _weapon;
        protected GameObject _owner;
        protected bool _facingRight = true;

        protected virtual void Awake() => Initialization();

        protected virtual void Initialization()
        {
            _damageOnTouch = GetComponent<DamageOnTouch>();
            _rigidBody2D = GetComponent<Rigidbody2D>();
            if (OriginalSpeed <= 0f) OriginalSpeed = Speed;
        }

        /// <summary>A reused (pooled) projectile faces right again.</summary>
        protected virtual void OnEnable()
        {
            if (!_facingRight) Flip();
        }

        protected virtual void FixedUpdate() => Movement();

        public virtual void Movement()
        {
            transform.position += Direction * (Speed * Time.deltaTime);
        }

        /// <summary>Takes the weapon's damage (x damageRatio, rounded), critical and knockback stats.</summary>
        public virtual void SetWeapon(Weapon newWeapon, float damageRatio)
        {
            _weapon = newWeapon;
            if (_damageOnTouch == null) _damageOnTouch = GetComponent<DamageOnTouch>();
            if (_damageOnTouch != null && newWeapon != null) _damageOnTouch.SetWeapon(newWeapon, damageRatio);
        }

        /// <summary>Names the shooter on the DamageOnTouch; unless damageOwner, the shooter is not hurt.</summary>
        public virtual void SetOwner(GameObject newOwner, bool damageOwner)
        {
            _owner = newOwner;
            if (_damageOnTouch == null) _damageOnTouch = GetComponent<DamageOnTouch>();
            if (_damageOnTouch != null) _damageOnTouch.SetOwner(newOwner, damageOwner);
        }

        /// <summary>Mirrors the projectile on x.</summary>
        public virtual void Flip()
        {
            var scale = transform.localScale;
            scale.x = -scale.x;
            transform.localScale = scale;
            _facingRight = !_facingRight;
        }

        public virtual void SetDirection(Vector3 newDirection, Quaternion newRotation, bool spawnerIsFacingRight)
        {
            Direction = newDirection;
            transform.rotation = newRotation;
            if (spawnerIsFacingRight != _facingRight) Flip();
        }

        public virtual void SetDirection(Vector3 newDirection, Quaternion newRotation) => SetDirection(newDirection, newRotation, true);

        public virtual void SetDirection(Vector3 newDirection, Vector3 newEulerAngles)
        {
            Direction = newDirection;
            transform.eulerAngles = newEulerAngles;
        }

        /// <summary>Turns to newEulerAngles and flies along the turned right axis.</summary>
        public virtual void SetDirection(Vector3 newEulerAngles)
        {
            transform.eulerAngles = newEulerAngles;
            Direction = Quaternion.Euler(newEulerAngles) * Vector3.right;
        }
    }

    /// <summary>
    /// Hurts what it touches. OnTriggerEnter2D / OnTriggerStay2D: unless the object is ignored or
    /// outside TargetLayerMask, the Health on it (or on a parent) takes DamageCaused through
    /// Health.Damage (critical hits: CriticalRate percent chance, x(2 + CriticalDamageRate)). A
    /// projectile then destroys itself (unless it bounces or passes through), as it does on a
    /// solid object without Health.
    /// </summary>
    public class DamageOnTouch : MonoBehaviour
    {
        /// <summary>Layers that can be hurt; every layer by default.</summary>
        public LayerMask TargetLayerMask = ~0;
        public int DamageCaused = 10;
        /// <summary>Critical chance in percent (0-100).</summary>
        public float CriticalRate;
        public float CriticalDamageRate;
        public float ExtraKnockbackForce;
        /// <summary>Passes through what it hurts (quantum entanglement skill).</summary>
        public bool QuantumEntanglement;
        public bool BlackDragonWave;
        public bool Bounce;
        public bool IsMeleeAttack;
        public bool SpikeDamage;
        public float InvincibilityDuration;
        public MMFeedbacks HitDamageableFeedback;
        public MMFeedbacks HitNonDamageableFeedback;
        public GameObject Owner;
        public Character OwnerScript;

        protected readonly List<GameObject> _ignoredGameObjects = new List<GameObject>();

        /// <summary>Takes the weapon's damage (x damageRatio, rounded), critical and knockback stats.</summary>
        public virtual void SetWeapon(Weapon weapon, float damageRatio)
        {
            DamageCaused = Mathf.RoundToInt(weapon.DamageCaused * damageRatio);
            CriticalRate = weapon.CriticalRate;
            CriticalDamageRate = weapon.CriticalDamageRate;
            ExtraKnockbackForce = weapon.ExtraKnockbackForce;
            QuantumEntanglement = weapon.QuantumEntanglement;
        }

        /// <summary>Names the attacker; unless damageOwner, it is not hurt.</summary>
        public virtual void SetOwner(GameObject newOwner, bool damageOwner)
        {
            Owner = newOwner;
            OwnerScript = newOwner != null ? newOwner.GetComponent<Character>() : null;
            if (!damageOwner && newOwner != null) IgnoreGameObject(newOwner);
        }

        public virtual void IgnoreGameObject(GameObject newIgnoredGameObject)
        {
            if (newIgnoredGameObject != null && !_ignoredGameObjects.Contains(newIgnoredGameObject)) _ignoredGameObjects.Add(newIgnoredGameObject);
        }

        public virtual void OnTriggerEnter2D(Collider2D collider) => Colliding(collider);

        public virtual void OnTriggerStay2D(Collider2D collider) => Colliding(collider);

        protected virtual void Colliding(Collider2D collider)
        {
            if (!isActiveAndEnabled || collider == null) return;
            var other = collider.gameObject;
            if (other == gameObject || _ignoredGameObjects.Contains(other)) return;
            if (((1 << other.layer) & TargetLayerMask.value) == 0) return;

            var health = collider.GetComponentInParent<Health>();
            if (health != null)
            {
                if (_ignoredGameObjects.Contains(health.gameObject)) return;
                bool critical = CriticalRate > 0f && Random.Range(0f, 100f) < CriticalRate;
                int damage = critical ? Mathf.RoundToInt(DamageCaused * (2f + CriticalDamageRate)) : DamageCaused;
                health.Damage(damage, gameObject, 0f, InvincibilityDuration, critical, BlackDragonWave, IsMeleeAttack, true, SpikeDamage);
                if (HitDamageableFeedback != null) HitDamageableFeedback.PlayFeedbacks(transform.position);
                if (GetComponent<Projectile>() != null && !Bounce && !QuantumEntanglement) SelfDestruction();
            }
            else if (!collider.isTrigger)
            {
                if (HitNonDamageableFeedback != null) HitNonDamageableFeedback.PlayFeedbacks(transform.position);
                if (GetComponent<Projectile>() != null) SelfDestruction();
            }
        }

        /// <summary>Dies through its own Health (death feedback, pooled or disabled), else is disabled.</summary>
        public virtual void SelfDestruction()
        {
            var health = GetComponent<Health>();
            if (health != null) health.SelfDestruction();
            else gameObject.SetActive(false);
        }
    }
}
