/*
 * A roller trap that moves back and forth between its start position and targetPos along one axis,
 * pausing at each end. The animator's rollspeed is set to plus or minus 1 from the axis and travel
 * sign whenever it starts moving. Start caches the animator and must run before Initialization;
 * Update does nothing until Initialization sets startRunning.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TrapRoller : TrapBase
{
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
    private float minDistance = 0.25f;
    private bool forward;
    private Vector3 dirVector3;
    private Vector3 originalPos;
    private Vector3 pos;
    private bool waiting;
    private float delayTime;
    private float delayTimer;
    private Animator model;
    
    void Start()
    {
        forward = true;
        model = transform.Find("model").GetComponent<Animator>();
    }

    public override void Initialization()
    {
        startRunning = true;
        dir = direction == TrapDirection.TrapDirection_Horizontal ? (targetPos.x > transform.localPosition.x ? 1 : -1) : (targetPos.y > transform.localPosition.y ? 1 : -1);
        dirVector3 = direction == TrapDirection.TrapDirection_Horizontal ? Vector3.right : Vector3.up;
        originalPos = transform.localPosition;
        
        // Horizontal travel gives 1 moving right and -1 moving left; vertical swaps the signs, so
        // moving up gives -1.
        model.SetFloat("rollspeed" ,direction == TrapDirection.TrapDirection_Horizontal ? (dir == 1 ? 1 : -1) : (dir == 1 ? -1 : 1));
    }
    
    void Update()
    {
        if (startRunning)
        {
            if (waiting)
            {
                if (Time.time - delayTimer >= delayTime)
                {
                    waiting = false;
                    model.SetFloat("rollspeed" ,direction == TrapDirection.TrapDirection_Horizontal ? (dir == 1 ? 1 : -1) : (dir == 1 ? -1 : 1));
                }
            }
            else
            {
                transform.localPosition += dirVector3 * speed * dir * Time.deltaTime;
                // The goal alternates: targetPos going forward, originalPos coming back.
                pos = forward ? targetPos : originalPos;
                
                // Arrival counts within 0.25, or once the step has carried it past the goal along
                // the axis. For example, at x 4.9 heading right to 5, a step to 5.1 gives (5 -
                // 5.1) × 1 < 0.
                if (Vector3.Distance(transform.localPosition, pos) <= minDistance || Vector3.Dot(pos - transform.localPosition, dirVector3) * dir <= 0)
                {
                    waiting = true;
                    delayTime = forward ? finishDelayTime : startDelayTime;
                    delayTimer = Time.time;
                    forward = !forward;
                    // The sign flips now, but rollspeed only follows when the pause ends.
                    dir = -dir;
                }
            }
        }
    }
}
