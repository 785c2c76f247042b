/*
 * A saw trap that, after an initTime delay, patrols between its start and targetPos along one
 * axis, pausing at each end. The model turns 180 degrees about y when travelling in the negative
 * direction, and the spark child moves to the leading side. Initialization uses the children
 * cached in Start. Update does nothing until Initialization sets startRunning and records
 * initTimer.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TrapSaw : TrapBase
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
    
    private bool startRunning;
    private int dir = 1;
    private float initTimer;
    private float minDistance = 0.25f;
    private bool forward;
    private Vector3 dirVector3;
    private Vector3 originalPos;
    private Vector3 pos;
    private bool waiting;
    private float delayTime;
    private float delayTimer;
    private Transform model;
    private Transform spark;

    void Start()
    {
        forward = true;
        model = transform.Find("model");
        spark = transform.Find("spark");
    }

    public override void Initialization()
    {
        startRunning = true;
        initTimer = Time.time;
        dir = direction == TrapDirection.TrapDirection_Horizontal ? (targetPos.x > transform.localPosition.x ? 1 : -1) : (targetPos.y > transform.localPosition.y ? 1 : -1);
        dirVector3 = direction == TrapDirection.TrapDirection_Horizontal ? Vector3.right : Vector3.up;
        originalPos = transform.localPosition;
        // Facing: no rotation for dir 1, and 180 degrees about y for -1.
        model.localEulerAngles = dir == 1 ? Vector3.zero : Vector3.up * 180;
        // Horizontal sparks sit one unit ahead of travel and 0.4 down; vertical ones sit one unit
        // along travel.
        spark.localPosition = direction == TrapDirection.TrapDirection_Horizontal ? new Vector3(dir == 1 ? 1 : -1, -0.4f) : Vector3.up * dir;
    }
    
    void Update()
    {
        if (startRunning)
        {
            // An initTimer of -1 marks the start delay as over; until then the saw stays put.
            if (initTimer != -1f)
            {
                if (Time.time - initTimer >= initTime)
                {
                    initTimer = -1f;
                }
            }
            else
            {
                if (waiting)
                {
                    if (Time.time - delayTimer >= delayTime)
                    {
                        waiting = false;
                        // Facing and sparks follow the dir flipped at arrival only once the pause
                        // ends.
                        model.localEulerAngles = dir == 1 ? Vector3.zero : Vector3.up * 180;
                        spark.localPosition = direction == TrapDirection.TrapDirection_Horizontal ? new Vector3(dir == 1 ? 1 : -1, 0.4f) : Vector3.up * dir;
                    }
                }
                else
                {
                    transform.localPosition += dirVector3 * speed * dir * Time.deltaTime;
                    // The goal alternates between targetPos and originalPos.
                    pos = forward ? targetPos : originalPos;
                
                    // Within 0.25 counts as arrival, as does passing the end point along the
                    // patrol axis in one frame.
                    if (Vector3.Distance(transform.localPosition, pos) <= minDistance || Vector3.Dot(pos - transform.localPosition, dirVector3) * dir <= 0)
                    {
                        waiting = true;
                        // Arriving at targetPos waits finishDelayTime, and arriving at the start
                        // waits startDelayTime.
                        delayTime = forward ? finishDelayTime : startDelayTime;
                        delayTimer = Time.time;
                        forward = !forward;
                        dir = -dir;
                    }
                }
            }
        }
    }
}
