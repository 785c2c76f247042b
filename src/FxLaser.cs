/*
 * Spins a set of laser beams around a character and stretches each beam's damage collider and
 * visuals to the nearest obstacle every frame. Awake caches, for each child of Lasers, its
 * collider, DamageOnTouch, Scaler, material and BulletImpact in parallel arrays that share one
 * index. OnSpawn reads the damage, critical rate and owner Character from spawn parameters 3, 4
 * and 5 and resets the rotation. OnUpdate rotates and resizes the beams, and OnHide shrinks
 * everything back to zero so a reused instance does not show old beam lengths.
 */
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
public class FxLaser : FxBase
{
	public LayerMask obstacleMask;
	public float maxRayDistance = 43;
	public float rotateSpeed; 
	private float colliderOffset=0.65f;
	protected Transform root;
	private Transform _laserRoot;
	private Transform[] _laser;
	private DamageOnTouch[] _damageOnTouch;
	private BoxCollider2D[] _collider2D;
	private Transform[] _scaler;
	private Material[] _scalerMat;
	private Transform[] _explosion;
	
	/// <summary>
	/// All array lengths are fixed to the child count of Lasers at Awake.
	/// </summary>
	public override void Awake()
	{
		_laserRoot = transform.Find("Lasers");
		_laser = new Transform[_laserRoot.childCount];
		_damageOnTouch = new DamageOnTouch[_laserRoot.childCount];
		_collider2D = new BoxCollider2D[_laserRoot.childCount];
		_scaler = new Transform[_laserRoot.childCount];
		_scalerMat = new Material[_laserRoot.childCount];
		_explosion = new Transform[_laserRoot.childCount];
		for (int i = 0; i < _laserRoot.childCount; ++i)
		{
			_laser[i] = _laserRoot.GetChild(i);
			_collider2D[i] = _laser[i].GetComponent<BoxCollider2D>();
			_damageOnTouch[i] = _laser[i].GetComponent<DamageOnTouch>();
			_scaler[i] = _laser[i].Find("Scaler");
			// Reading .material gives each renderer its own material instance, so setting _Scaler
			// changes only this beam.
			_scalerMat[i] = _scaler[i].GetChild(0).GetComponent<SpriteRenderer>().material;
			_explosion[i] = _laser[i].Find("BulletImpact");
        }

    }

	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		root = ((Character)param[5]).transform;
		transform.position = root.position;
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		OnSpawn();

		_laserRoot.localEulerAngles = Vector3.zero;

		for (int i = 0; i < _laser.Length; ++i)
		{
			_damageOnTouch[i].DamageCaused = (int)param[3];
			_damageOnTouch[i].CriticalRate = (float)param[4]; 
			_damageOnTouch[i].Owner = ((Character)param[5]).gameObject;
			_damageOnTouch[i].OwnerScript = (Character)param[5];
        }
	}
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (root)
		{
			transform.position = root.position;
			// rotateSpeed is in degrees per second about Z, and the beams spin only while root
			// exists.
			_laserRoot.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
		}
		for (int i=0; i< _laser.Length; ++i)
		{
            // Each beam casts from its Scaler along its own right axis, so the beams resize on
            // their own.
            RaycastHit2D hit = MMDebug.RayCast(_scaler[i].position, _laser[i].right, maxRayDistance, obstacleMask, MMColors.Green, true);
            if (hit)
			{
				// The box is centred halfway along the hit distance and shifted by colliderOffset;
				// a hit at 10 gives offset 5.65 and width 10, which covers 0.65 to 10.65 along the
				// beam.
				_collider2D[i].offset = Vector2.right * (colliderOffset + hit.distance / 2);
				_collider2D[i].size = new Vector2(hit.distance, 1);
				_scaler[i].transform.localScale = new Vector3(hit.distance, 1, 1);
				_scalerMat[i].SetFloat("_Scaler", hit.distance / 2);
				_explosion[i].transform.localPosition = Vector3.right * hit.distance;
            }
			else
			{
                // With no hit the beam takes maxRayDistance; the default 43 gives offset 22.15.
                _collider2D[i].offset = Vector2.right * (colliderOffset + maxRayDistance / 2);
                _collider2D[i].size = new Vector2(maxRayDistance, 1);
                _scaler[i].transform.localScale = new Vector3(maxRayDistance, 1, 1);
				_scalerMat[i].SetFloat("_Scaler", maxRayDistance / 2);
                _explosion[i].transform.localPosition = Vector3.right * maxRayDistance;
            }
		}
	}

    public override void OnHide(bool isDespawnToPool = true)
	{
		base.OnHide(isDespawnToPool);
		
		for(int i=0;i<_laser.Length;++i)
        {
			// These values put each beam back to zero length and its impact back at the origin
			// before the instance returns to the pool.
			_collider2D[i].offset = Vector2.zero;
			_collider2D[i].size = Vector2.one;
			_scaler[i].transform.localScale = Vector3.zero;
			_scalerMat[i].SetFloat("_Scaler", 0);
			_explosion[i].transform.localPosition = Vector3.zero;
		}
		
	}
}
