/*
 * A windmill trap that spins its model about z for lastingTime, pauses for waitTime, and repeats.
 * When reverse is set, the spin direction flips after each pause. forward picks the first spin's
 * sign: true gives -1 and false gives 1. Timing starts at Initialization.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TrapWindmill : TrapBase
{
    [Header("旋转速度")]
    public float speed;
    [Header("持续时间")]
    public float lastingTime;
    [Header("CD时间")]
    public float waitTime;
    [Header("起始方向")] 
    public bool forward;
    [Header("倒转")] 
    public bool reverse;

    
    private bool startRunning;
    private int dir = -1;
    private float lastingTimer;
    private bool waiting;
    private float waitTimer;
    private Transform model;
    
    void Start()
    {
        model = transform.Find("model");
    }

    public override void Initialization()
    {
        startRunning = true;
        lastingTimer = Time.time;
        dir = forward ? -1 : 1;
    }
    
    void Update()
    {
        if (startRunning)
        {
            if (waiting)
            {
                if (Time.time - waitTimer >= waitTime)
                {
                    waiting = false;
                    lastingTimer = Time.time;
                }
            }
            else
            {
                // Rotation per frame is speed × dir × deltaTime degrees; at speed 90 that is 90
                // degrees each second.
                model.localEulerAngles += Vector3.forward * speed * dir * Time.deltaTime;
                if (Time.time - lastingTimer >= lastingTime)
                {
                    waiting = true;
                    waitTimer = Time.time;
                    // The sign flips only when reverse is set; otherwise every spin turns the same
                    // way.
                    dir = reverse ? -dir : dir;
                }
            }
        }
    }
}
