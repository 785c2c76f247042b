/*
 * A pooled beam that each frame casts a ray from its Scaler child along its facing and stretches
 * its collider, sprite and impact point to the first obstacle hit, or to MaxRayDistance when none
 * is hit. SetWeapon copies the firing weapon's damage settings into DamageOnTouch, and SetOwner
 * keeps the owner out of its hits; a weapon calls both after taking the beam from the pool.
 * Destroy collapses everything to zero length so a reused beam starts empty.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Laser : MMPoolableObject
{
	[Header("Light")]
	public SFLight Light;

	[Header("Settings")]
	public float MaxRayDistance = 43f;

	public LayerMask ObstacleMask;

	public GameObject ExplosionFx;

	[MMReadOnly]
	public Transform Scaler;

	protected Weapon _weapon;

	protected GameObject _owner;

	protected DamageOnTouch _damageOnTouch;

	protected BoxCollider2D _collider2D;

	protected Material _scalerMat;

	protected Transform _explosion;

	protected virtual void Awake()
	{
		_collider2D = GetComponent<BoxCollider2D>();
		_damageOnTouch = GetComponent<DamageOnTouch>();
		Transform model = base.transform.Find("Model");
		Scaler = model.Find("Scaler");
		_scalerMat = Scaler.GetChild(0).GetComponent<SpriteRenderer>().material;
		_explosion = model.Find("BulletImpact");
	}

	public virtual void SetWeapon(Weapon newWeapon)
	{
		_weapon = newWeapon;
		_damageOnTouch.DamageCaused = newWeapon.DamageCaused;
		_damageOnTouch.CriticalRate = newWeapon.CriticalRate;
		_damageOnTouch.CriticalDamageRate = newWeapon.CriticalDamageRate;
		_damageOnTouch.ExtraKnockbackForce = newWeapon.ExtraKnockbackForce;
		_damageOnTouch.QuantumEntanglement = newWeapon.QuantumEntanglement;
	}

	public virtual void SetOwner(GameObject newOwner)
	{
		_owner = newOwner;
		DamageOnTouch damageOnTouch = base.gameObject.MMGetComponentNoAlloc<DamageOnTouch>();
		if (damageOnTouch != null)
		{
			damageOnTouch.Owner = newOwner;
			damageOnTouch.IgnoreGameObject(newOwner);
		}
	}

	public Character GetOwner()
	{
		// Reads through the weapon, so it needs SetWeapon to have run first.
		return _weapon.Owner;
	}

	private void RayCast()
	{
		// Multiplying by localScale.x flips the ray when the object is mirrored with a negative x
		// scale.
		RaycastHit2D hit = MMDebug.RayCast(Scaler.position, base.transform.right * base.transform.localScale.x, MaxRayDistance, ObstacleMask, MMColors.Green);
		if (hit)
		{
			// An offset of half the distance keeps the collider spanning from the origin to the
			// hit; at distance 10 it is centered at 5 with width 10.
			_collider2D.offset = Vector2.right * hit.distance / 2f;
			_collider2D.size = new Vector2(hit.distance, 1f);
			Scaler.transform.localScale = new Vector3(hit.distance, 1f, 1f);
			// The material gets half the length, e.g. 5 for a 10-unit beam.
			_scalerMat.SetFloat("_Scaler", hit.distance / 2f);
			_explosion.transform.localPosition = Vector3.right * hit.distance;
			return;
		}
		_collider2D.offset = Vector2.right * MaxRayDistance / 2f;
		_collider2D.size = new Vector2(MaxRayDistance, 1f);
		Scaler.transform.localScale = new Vector3(MaxRayDistance, 1f, 1f);
		_scalerMat.SetFloat("_Scaler", MaxRayDistance / 2f);
		_explosion.transform.localPosition = Vector3.right * MaxRayDistance;
	}

	public override void Destroy()
	{
		base.Destroy();
		_collider2D.offset = Vector2.zero;
		_collider2D.size = Vector2.one;
		Scaler.transform.localScale = Vector3.zero;
		_scalerMat.SetFloat("_Scaler", 0f);
		_explosion.transform.localPosition = Vector3.zero;
	}

	protected override void Update()
	{
		RayCast();
	}

	protected override void OnEnable()
	{
		if (Light)
		{
			Light.enabled = MMPersistentSingleton<GameManager>.Instance.Settings.Bloom;
		}
	}
}
