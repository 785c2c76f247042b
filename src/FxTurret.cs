/*
 * Runs a stationary turret that finds the nearest visible enemy, aims at it and shoots at a fixed
 * rate. OnUpdate rescans targets every ScanFrequencyInSeconds. Between scans it rotates the weapon
 * toward NearestVisibleTarget and fires whenever attacking is set and attackingTime has passed
 * since the last shot. When the turret is hidden it spawns EndingFx.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class FxTurret : FxBase
{
    private Animator turret;
    private Transform weapon;
    private Transform shootPos;
    private Character owner;
    public GameObject bullet;
    public GameObject EndingFx;
    public LayerMask TargetMask;
    public LayerMask ObstacleMask;
    public int MinDamage;
    public int MaxDamage;

    public float VisionRadius = 5;
    public float ScanFrequencyInSeconds = 1;
    protected float _lastScanTimestamp = 0;
    /// <summary>
    /// Raw overlap result from the last scan, before tag, line-of-sight and AI checks.
    /// </summary>
    public Collider2D[] _targetsWithinDistance;

    protected Transform _target;
    protected Vector3 _directionToTarget;
    protected float _distanceToTarget;

    [MMReadOnly] public List<Transform> VisibleTargets = new List<Transform>();
    [MMReadOnly] public Transform NearestVisibleTarget;
    protected Character LastNearestVisibleTarget = null;
    protected Transform TempNearestVisibleTarget = null;
    [MMReadOnly] public Vector3 Direction;

    /// <summary>
    /// Height added to both ends of the aiming direction in ScanForTargets.
    /// </summary>
    protected Vector3 posOffset = Vector3.up * 0.5f;
    /// <summary>
    /// Extra ray length beyond the target distance, so the ray reaches the target's collider.
    /// </summary>
    protected float disOffset = 0.5f;


    private bool attacking = false;
    public float attackingTime = 0.25f;
    /// <summary>
    /// Time of the last shot. Comparing against it limits firing to one bullet per attackingTime
    /// seconds, by default 4 a second.
    /// </summary>
    protected float attackingTimer;


    public override void Awake()
    {
        turret = transform.Find("Root/Model/WeaponAttachment").GetComponent<Animator>();
        weapon = turret.transform.Find("weapon");
        shootPos = weapon.Find("ShootPos");
    }


    public override void OnSpawn(params object[] param)
    {
        base.OnSpawn(param);
        // The owner is read from param[1] after the base class has handled the array.
        owner = (Character) param[1];
    }


    protected override void OnUpdate()
    {
        base.OnUpdate();
         if (Time.time - _lastScanTimestamp > ScanFrequencyInSeconds)
         {
             ScanForTargets();
         }
        
         UpdateOrientation();


        if(attacking && Time.time - attackingTimer > attackingTime)
        {
            Shoot();
        }
    }

    /// <summary>
    /// A candidate counts only if it is tagged Enemy and the first ObstacleMask hit along the ray
    /// toward it is also an Enemy, with an enabled, non-stealthed AIBrain. The hit collider's brain
    /// is tested, not the candidate's own.
    /// </summary>
    protected virtual void ScanForTargets()
    {
        // Zero means no visible target has been found yet in this scan, so the first visible one
        // always becomes the nearest.
        var nearestDistance = 0.0f;
        
        _lastScanTimestamp = Time.time;
        _targetsWithinDistance = Physics2D.OverlapCircleAll(transform.position, VisionRadius, TargetMask);
        VisibleTargets.Clear();
        for (var i = 0; i < _targetsWithinDistance.Length; i++)
        {
            if (_targetsWithinDistance[i].CompareTag("Enemy"))
            {
                _target = _targetsWithinDistance[i].transform;
                _directionToTarget = (_target.position + posOffset - (transform.position + posOffset)).normalized;
                _distanceToTarget = Vector3.Distance(transform.position, _target.position);

                var hit = MMDebug.RayCast(transform.position, _directionToTarget, _distanceToTarget + disOffset,
                    ObstacleMask, MMColors.Gold, true);
                // A wall or other obstacle hit first hides the target. The mask must include the
                // enemy layer for any hit to pass.
                if (hit && hit.collider.CompareTag("Enemy"))
                {
                    var brain = hit.collider.GetComponent<AIBrain>();

                    if (brain.enabled && !brain.IsStealth)
                    {
                        if (nearestDistance == 0.0f || (nearestDistance != 0.0f && _distanceToTarget < nearestDistance))
                        {
                            nearestDistance = _distanceToTarget;
                            NearestVisibleTarget = _target;
                        }

                        VisibleTargets.Add(_target);
                    }
                }
            }
        }

        // Clearing happens only here. A target that stays visible keeps NearestVisibleTarget until
        // a later scan finds none.
        if (VisibleTargets.Count <= 0)
        {
            NearestVisibleTarget = null;

            attacking = false;
            turret.SetBool("Attacking", attacking);
        }
    }

    /// <summary>
    /// Example: a target one unit right and one unit up gives atan2(1, 1) = 45 degrees of weapon
    /// rotation.
    /// </summary>
    private void UpdateOrientation()
    {
        if (NearestVisibleTarget)
        {
            // Attacking is raised every frame a target exists and lowered only by ScanForTargets,
            // so firing can continue until the next scan.
            attacking = true;
            turret.SetBool("Attacking", attacking);

            var direction = NearestVisibleTarget.transform.position - transform.position;
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            weapon.localEulerAngles = Vector3.forward * angle;
        }
    }


    private void Shoot()
    {
        attackingTimer = Time.time;
        // The bullet leaves from ShootPos with the weapon's world rotation. MaxDamage + 1 makes
        // MaxDamage reachable with the int overload of Random.Range.
        Singleton<FxManager>.Get()
            .SpawnFx(bullet, shootPos.position, weapon.transform.eulerAngles, Vector3.one,
                Random.Range(MinDamage, MaxDamage + 1), 0f, owner);
    }


    public override void OnHideImmediate(bool isDespawnToPool = true)
    {
        Singleton<FxManager>.Get().SpawnFx(EndingFx, transform.position);
        base.OnHideImmediate(isDespawnToPool);
    }
}
