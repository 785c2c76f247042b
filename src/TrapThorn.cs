/*
 * A spike trap that, after initTime, alternates between stabbing for stayTime and retracting for
 * delayTime. Each change sets the animator's stab flag and switches the collider on or off
 * together. The collider starts disabled in Start, so nothing hurts before the first stab.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TrapThorn : TrapBase
{
    [Header("初始激活时间")]
    public float initTime;
    [Header("停留时间")]
    public float stayTime;
    [Header("间隔时间")]
    public float delayTime;
    
    private bool startRunning;
    private float initTimer;
    private float stayTimer;
    private float delayTimer;
    private Animator model;
    private BoxCollider2D boxCollider;

    void Start()
    {
        model = transform.Find("model").GetComponent<Animator>();
        boxCollider = GetComponent<BoxCollider2D>();
        boxCollider.enabled = false;
    }

    public override void Initialization()
    {
        startRunning = true;
        initTimer = Time.time;
    }
    
    void Update()
    {
        if (startRunning)
        {
            // An initTimer of -1 marks the start delay as over, handing control to the stay and
            // delay timers.
            if (initTimer != -1f)
            {
                if (Time.time - initTimer >= initTime)
                {
                    initTimer = -1f;
                    stayTimer = Time.time;
                    model.SetBool("stab", true);
                    boxCollider.enabled = true;
                }
            }
            else
            {
                // stayTimer and delayTimer hold a start time while their phase runs and -1 after
                // it ends, so the positive test picks the active phase.
                if (stayTimer > 0f)
                {
                    if (Time.time - stayTimer >= stayTime)
                    {
                        stayTimer = -1f;
                        delayTimer = Time.time;
                        model.SetBool("stab", false);
                        boxCollider.enabled = false;
                    }
                }
                else if (delayTimer > 0f)
                {
                    // Retraction over: stab again and restart the stay phase.
                    if (Time.time - delayTimer >= delayTime)
                    {
                        delayTimer = -1f;
                        stayTimer = Time.time;
                        model.SetBool("stab", true);
                        boxCollider.enabled = true;
                    }
                }
            }
        }
    }
}
