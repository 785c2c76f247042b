/*
 * A pooled beam like Laser, but measured only when RayCast is called and then grown in thickness
 * over time. RayCast sizes the collider, center sprite, material and impact point to the obstacle
 * distance or MaxRayDistance, flattens both sprites to zero height and starts a timer. Update then
 * sets both sprites' y scale from ScalerCurve until scalingTime has passed. SetWeapon and SetOwner
 * pass on the firing weapon's damage settings and keep the owner out of its hits, and Destroy
 * resets the sizes for reuse.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class ScaleLaser : MMPoolableObject
{
	[Header("Light")]
	public SFLight Light;

	[Header("Settings")]
	public float MaxRayDistance = 43f;

	public LayerMask ObstacleMask;

	public GameObject ExplosionFx;

	[MMReadOnly]
	public Transform Scaler_Top;

	[MMReadOnly]
	public Transform Scaler_Center;

	public AnimationCurve ScalerCurve;

	public float scalingTime;

	/// <summary>
	/// Seconds since the last RayCast, driving the curve while isScaling is true.
	/// </summary>
	private float scalingTimer;

	private bool isScaling;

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
		Scaler_Top = model.Find("Sprite_Laser_Top");
		Scaler_Center = model.Find("Scaler");
		_scalerMat = Scaler_Center.GetChild(0).GetComponent<SpriteRenderer>().material;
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
		return _weapon.Owner;
	}

	public void RayCast()
	{
		RaycastHit2D raycastHit2D = MMDebug.RayCast(Scaler_Center.position, base.transform.right * base.transform.localScale.x, MaxRayDistance, ObstacleMask, MMColors.Green);
		if (raycastHit2D)
		{
			_collider2D.offset = Vector2.right * raycastHit2D.distance / 2f;
			_collider2D.size = new Vector2(raycastHit2D.distance, 1f);
			// Height starts at zero and Update grows it; width comes from the hit distance, so a
			// hit at 8 gives a center sprite 8 wide, collider offset 4 and material value 4.
			Scaler_Top.localScale = new Vector3(1f, 0f, 1f);
			Scaler_Center.localScale = new Vector3(raycastHit2D.distance, 0f, 1f);
			_scalerMat.SetFloat("_Scaler", raycastHit2D.distance / 2f);
			_explosion.transform.localPosition = Vector3.right * raycastHit2D.distance;
		}
		else
		{
			_collider2D.offset = Vector2.right * MaxRayDistance / 2f;
			_collider2D.size = new Vector2(MaxRayDistance, 1f);
			Scaler_Top.localScale = new Vector3(1f, 0f, 1f);
			Scaler_Center.localScale = new Vector3(MaxRayDistance, 0f, 1f);
			_scalerMat.SetFloat("_Scaler", MaxRayDistance / 2f);
			_explosion.transform.localPosition = Vector3.right * MaxRayDistance;
		}
		scalingTimer = 0f;
		isScaling = true;
	}

	public override void Destroy()
	{
		base.Destroy();
		_collider2D.offset = Vector2.zero;
		_collider2D.size = Vector2.one;
		Scaler_Center.transform.localScale = Vector3.zero;
		_scalerMat.SetFloat("_Scaler", 0f);
		_explosion.transform.localPosition = Vector3.zero;
	}

	protected override void Update()
	{
		if (isScaling)
		{
			scalingTimer += Time.deltaTime;
			// The curve is sampled at elapsed over total time: with scalingTime 0.5, after 0.25
			// seconds it reads the curve at 0.5.
			Scaler_Top.localScale = new Vector3(1f, ScalerCurve.Evaluate(scalingTimer / scalingTime), 1f);
			// Keeps the width RayCast set and changes only the height.
			Scaler_Center.localScale = new Vector3(Scaler_Center.transform.localScale.x, ScalerCurve.Evaluate(scalingTimer / scalingTime), 1f);
			// The last frame may sample past 1 before scaling stops.
			if (scalingTimer >= scalingTime)
			{
				isScaling = false;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (Light)
		{
			Light.enabled = MMPersistentSingleton<GameManager>.Instance.Settings.Bloom;
		}
	}
}
