/*
 * A laser turret that can patrol between its start and targetPos while firing beams from up to
 * four muzzles. After initTime, with 0.7 added in Initialization, it triggers the fire animation.
 * It waits one second, opens the chosen muzzles, and then cycles lastingTime firing and waitTime
 * off. Muzzle indices 0 to 3 map to top, right, bottom and left, and index the Lasers children and
 * the Scaler, Collider2D and Explosion arrays alike. While firing, each open muzzle casts a ray
 * every frame and stretches its beam, collider and end explosion to the first obstacle.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class TrapLaser : TrapBase
{
    [Header("初始激活时间")]
    public float initTime;
    [Header("目标位置")]
    public Vector3 targetPos;
    [Header("方向")] 
    public TrapDirection direction;
    [Header("移动速度")]
    public float speed;
    [Header("起点等待间隔")]
    public float startDelayTime;
    [Header("终点等待间隔")]
    public float finishDelayTime;
    [Header("持续时间")]
    public float lastingTime;
    [Header("CD时间")]
    public float waitTime;
    [Header("运作方式")]
    public TrapLaserOperationMode operationMode;
    [Header("上方枪口是否打开")]
    public bool topMuzzle;
    [Header("右方枪口是否打开")]
    public bool rightMuzzle;
    [Header("下方枪口是否打开")]
    public bool bottomMuzzle;
    [Header("左方枪口是否打开")]
    public bool leftMuzzle;

    [Header("References")]
    public float MaxRayDistance = 43;
    public LayerMask ObstacleMask;
    public Transform[] Scaler;
    public BoxCollider2D[] Collider2D;
    public Transform[] Explosion;

    private bool startRunning;
    /// <summary>
    /// Travel sign along the axis: 1 toward larger coordinates, -1 otherwise; flipped at each end.
    /// </summary>
    private int dir = 1;
    private float initTimer;
    private float animTimer;
    /// <summary>
    /// Distance at which an end point counts as reached.
    /// </summary>
    private float minDistance = 0.25f;
    private bool forward;
    private Vector3 dirVector3;
    private Vector3 originalPos;
    private Vector3 pos;
    private bool waiting;
    private float delayTime;
    private float delayTimer;
    private float lastingTimer;
    private bool fire;
    private float waitTimer;
    /// <summary>
    /// Multiplier from hit distance to the beam's x scale; a 3-unit hit gives a scale of 15.99.
    /// </summary>
    private float scaleOffset = 5.33f;
    private Transform laser;
    /// <summary>
    /// Indices of open muzzles. Initialization fills it for the All and Assign modes; the rotating
    /// modes rebuild it at each firing.
    /// </summary>
    public List<int> muzzles;
    /// <summary>
    /// Next muzzle in the rotating modes.
    /// </summary>
    private int fireIndex;
    private Animator model;

    void Start()
    {
        forward = true;
        laser = transform.Find("Lasers");
        muzzles = new List<int>();
        model = transform.Find("model").GetComponent<Animator>();
    }

    public override void Initialization()
    {
        startRunning = true;
        // Each call adds 0.7 to the configured start delay.
        initTime += 0.7f;
        initTimer = Time.time;
        // The sign compares targetPos with the local position on the chosen axis. Horizontal with
        // target x 5 and start x 2 gives 1. Any non-horizontal direction, Nothing included,
        // compares y.
        dir = direction == TrapDirection.TrapDirection_Horizontal ? (targetPos.x > transform.localPosition.x ? 1 : -1) : (targetPos.y > transform.localPosition.y ? 1 : -1);
        dirVector3 = direction == TrapDirection.TrapDirection_Horizontal ? Vector3.right : Vector3.up;
        originalPos = transform.localPosition;
        fireIndex = 0;
        // Fixed modes fill muzzles once here; rotating modes leave it empty until the first firing
        // picks from fireIndex.
        switch (operationMode)
        {
            case TrapLaserOperationMode.TrapLaserOperationMode_All:
                muzzles.Add(0);
                muzzles.Add(1);
                muzzles.Add(2);
                muzzles.Add(3);
                break;
            case TrapLaserOperationMode.TrapLaserOperationMode_Assign:
                if (topMuzzle)
                {
                    muzzles.Add(0);
                }
                if (rightMuzzle)
                {
                    muzzles.Add(1);
                }
                if (bottomMuzzle)
                {
                    muzzles.Add(2);
                }
                if (leftMuzzle)
                {
                    muzzles.Add(3);
                }
                break;
        }
    }
    
    void Update()
    {
        if (startRunning)
        {
            if (initTimer != -1f)
            {
                if (Time.time - initTimer >= initTime)
                {
                    initTimer = -1f;
                    animTimer = Time.time;
                    model.SetTrigger("fire");
                }
            }
            else
            {
                // animTimer runs for one second after the fire trigger; the return keeps patrol
                // and beams idle until it ends.
                if (animTimer != -1f)
                {
                    if (Time.time - animTimer >= 1f)
                    {
                        animTimer = -1f;
                        switch (operationMode)
                        {
                            // Pairs opposite muzzles: 0 and 2, then 1 and 3, then back to 0 and 2.
                            case TrapLaserOperationMode.TrapLaserOperationMode_HorizontalOrVertical:
                                muzzles.Clear();
                                muzzles.Add(fireIndex);
                                muzzles.Add(fireIndex + 2);
                                fireIndex++;
                                if (fireIndex == 2)
                                {
                                    fireIndex = 0;
                                }
                                break;
                            // One muzzle at a time, cycling 0, 1, 2, 3.
                            case TrapLaserOperationMode.TrapLaserOperationMode_Single:
                                muzzles.Clear();
                                muzzles.Add(fireIndex);
                                fireIndex++;
                                if (fireIndex == 4)
                                {
                                    fireIndex = 0;
                                }
                                break;
                        }

                        for (int i = 0; i < muzzles.Count; i++)
                        {
                            laser.GetChild(muzzles[i]).gameObject.SetActive(true);
                        }

                        lastingTimer = Time.time;
                        // Setting waitTimer to -1 and lastingTimer to now starts the firing phase.
                        waitTimer = -1f;
                        fire = true;
                    }
                    
                    return;
                }
                
                // Patrol runs alongside the firing cycle and pauses at each end.
                if (direction != TrapDirection.TrapDirection_Nothing)
                {
                    if (waiting)
                    {
                        if (Time.time - delayTimer >= delayTime)
                        {
                            waiting = false;
                        }
                    }
                    else
                    {
                        transform.localPosition += dirVector3 * speed * dir * Time.deltaTime;
                        pos = forward ? targetPos : originalPos;
                
                        // Reaching within 0.25 counts as arrival, as does passing the end point
                        // along the patrol axis in one frame.
                        if (Vector3.Distance(transform.localPosition, pos) <= minDistance || Vector3.Dot(pos - transform.localPosition, dirVector3) * dir <= 0f)
                        {
                            waiting = true;
                            // Reaching targetPos waits finishDelayTime and reaching the start
                            // waits startDelayTime; then the travel direction flips.
                            delayTime = forward ? finishDelayTime : startDelayTime;
                            delayTimer = Time.time;
                            forward = !forward;
                            dir = -dir;
                        }
                    }
                }

                // Firing ends after lastingTime: the open muzzles' children go inactive and the
                // off timer starts.
                if (lastingTimer != -1f)
                {
                    if (Time.time - lastingTimer >= lastingTime)
                    {
                        waitTimer = Time.time;
                        lastingTimer = -1f;
                        fire = false;
                        for (int i = 0; i < muzzles.Count; i++)
                        {
                            laser.GetChild(muzzles[i]).gameObject.SetActive(false);
                        }
                    }
                }

                // After waitTime, firing resumes; the rotating modes move to the next muzzle set
                // before enabling it, the same steps as the first firing.
                if (waitTimer != -1f)
                {
                    if (Time.time - waitTimer >= waitTime)
                    {
                        lastingTimer = Time.time;
                        waitTimer = -1f;
                        fire = true;
                        switch (operationMode)
                        {
                            case TrapLaserOperationMode.TrapLaserOperationMode_HorizontalOrVertical:
                                muzzles.Clear();
                                muzzles.Add(fireIndex);
                                muzzles.Add(fireIndex + 2);
                                fireIndex++;
                                if (fireIndex == 2)
                                {
                                    fireIndex = 0;
                                }
                                break;
                            case TrapLaserOperationMode.TrapLaserOperationMode_Single:
                                muzzles.Clear();
                                muzzles.Add(fireIndex);
                                fireIndex++;
                                if (fireIndex == 4)
                                {
                                    fireIndex = 0;
                                }
                                break;
                        }

                        for (int i = 0; i < muzzles.Count; i++)
                        {
                            laser.GetChild(muzzles[i]).gameObject.SetActive(true);
                        }
                    }
                }

                if (fire)
                {
                    for (int i = 0; i < Scaler.Length; i++)
                    {
                        // Only open muzzles are measured; the rest keep their last size.
                        if (muzzles.Contains(i))
                        {
                            // The ray runs from the muzzle along its right axis, up to
                            // MaxRayDistance, against ObstacleMask.
                            var hit = MMDebug.RayCast(Scaler[i].position, Scaler[i].right, MaxRayDistance, ObstacleMask, MMColors.Green, true);
                            if (hit)
                            {
                                // The collider is 0.25 thick and centred at half the hit distance;
                                // the explosion sits at the beam's end.
                                Collider2D[i].offset = Vector2.right * hit.distance / 2;
                                Collider2D[i].size = new Vector2(hit.distance, 0.25f);
                                Scaler[i].transform.localScale = new Vector3(hit.distance * scaleOffset, 1, 1);
                                Explosion[i].transform.localPosition = Vector3.right * hit.distance;
                            }
                            else
                            {
                                // With no hit, the beam stretches to MaxRayDistance; at 43 that is
                                // a scale of 229.19.
                                Collider2D[i].offset = Vector2.right * MaxRayDistance / 2;
                                Collider2D[i].size = new Vector2(MaxRayDistance, 0.25f);
                                Scaler[i].transform.localScale = new Vector3(MaxRayDistance * scaleOffset, 1, 1);
                                Explosion[i].transform.localPosition = Vector3.right * MaxRayDistance;
                            }
                        }
                    }
                }
                else
                {
                    // While not firing, every beam's collider, scale and explosion are set to
                    // MaxRayDistance.
                    for (int i = 0; i < Scaler.Length; i++)
                    {
                        Collider2D[i].offset = Vector2.right * MaxRayDistance / 2;
                        Collider2D[i].size = new Vector2(MaxRayDistance, 0.25f);
                        Scaler[i].transform.localScale = new Vector3(MaxRayDistance * scaleOffset, 1, 1);
                        Explosion[i].transform.localPosition = Vector3.right * MaxRayDistance;
                    }
                }
            }
        }
    }
}
