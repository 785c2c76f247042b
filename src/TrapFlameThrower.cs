/*
 * A flame trap that waits initTime after Initialization and then alternates between firing for
 * lastingTime and resting for waitTime. Start caches the fire particle modules, its collider and
 * the animator, and turns emission and collider off, so Initialization must come after Start. Each
 * phase change switches emission, collider and the animator's fire flag together.
 */
using MoreMountains.Tools;
using UnityEngine;

public class TrapFlameThrower : TrapBase
{
    [Header("初始激活时间")]
    public float initTime;
    [Header("火焰长度")]
    public float length;
    [Header("持续时间")]
    public float lastingTime;
    [Header("CD时间")]
    public float waitTime;

    private bool startRunning;
    private float initTimer;
    private float lastingTimer;
    private bool waiting;
    private float waitTimer;
    private ParticleSystem.ShapeModule shapeModule;
    private ParticleSystem.EmissionModule emissionModule;
    private BoxCollider2D boxCollider2D;
    private Animator model;

    void Start()
    {
        var fire = transform.Find("fire");
        shapeModule = fire.GetComponent<ParticleSystem>().shape;
        emissionModule = fire.GetComponent<ParticleSystem>().emission;
        boxCollider2D = transform.Find("fire").GetComponent<BoxCollider2D>();
        model = transform.Find("model").GetComponent<Animator>();
        emissionModule.enabled = false;
        boxCollider2D.enabled = false;
    }

    public override void Initialization()
    {
        startRunning = true;
        initTimer = Time.time;
        // Particle shape and collider are sized from length. The collider adds 1.5 and is centred
        // on half its height, so length 4 gives size 0.75 by 5.5 at offset y 2.75.
        shapeModule.position = new Vector3(0, length / 2);
        shapeModule.scale = new Vector3(0.3f, length);
        boxCollider2D.offset = new Vector2(0, (length + 1.5f) / 2);
        boxCollider2D.size = new Vector2(0.75f, length + 1.5f);
    }

    void Update()
    {
        if (startRunning)
        {
            // An initTimer of -1 marks the start delay as done; from then on, waiting picks which
            // timer is checked.
            if (initTimer != -1f)
            {
                if (Time.time - initTimer >= initTime)
                {
                    initTimer = -1f;
                    lastingTimer = Time.time;
                    emissionModule.enabled = true;
                    boxCollider2D.enabled = true;
                    model.SetBool("fire", true);
                }
            }
            else
            {
                if (waiting)
                {
                    // Rest over: flames, hit box and animation come back on and the firing timer
                    // restarts.
                    if (Time.time - waitTimer >= waitTime)
                    {
                        waiting = false;
                        lastingTimer = Time.time;
                        emissionModule.enabled = true;
                        boxCollider2D.enabled = true;
                        model.SetBool("fire", true);
                    }
                    
                }
                else
                {
                    // Firing over: everything switches off and the rest timer starts.
                    if (Time.time - lastingTimer >= lastingTime)
                    {
                        waiting = true;
                        waitTimer = Time.time;
                        emissionModule.enabled = false;
                        boxCollider2D.enabled = false;
                        model.SetBool("fire", false);
                    }
                }
            }
        }
    }
}
