/*
 * Runs a charge effect attached to its owner. Contact damage comes from a DamageOnTouch,
 * configured at spawn with param[0] as damage and param[1] as the owning Character. Each frame it
 * copies the owner's position and movement direction, mirroring when the owner faces left. Like
 * the blade storm, it swaps the Model child for the Ending child lifeTime - 1 seconds after spawn.
 */
using MoreMountains.Tools;
using UnityEngine;
using MoreMountains.Feedbacks;
using MoreMountains.TopDownEngine;

public class FxCharge : FxBase
{
    public LayerMask obstacleMask;
    /// <summary>
    /// 伤害碰撞
    /// </summary>
    DamageOnTouch damageOnTouch;

    /// <summary>
    /// FX的Owner
    /// </summary>
    Character owner;

    /// <summary>
    /// 根节点
    /// </summary>
    Transform root;

    /// <summary>
    /// Cached x scale of the current frame, either 1 or -1.
    /// </summary>
    float flip;

    /// <summary>
    /// 模型
    /// </summary>
    GameObject model;
    /// <summary>
    /// 结束时的爆炸
    /// </summary>
    GameObject ending;

    /// <summary>
    /// 是否技能已经结束
    /// </summary>
    bool skillEnding;
    /// <summary>
    /// 技能结束时间
    /// </summary>
    float endingTime;
    /// <summary>
    /// 技能结束计时
    /// </summary>
    float endingTimer;

    public float maxRayDistance = 43f;

    public override void Awake()
    {
        damageOnTouch = GetComponent<DamageOnTouch>();
        model = transform.Find("Model").gameObject;
        ending = transform.Find("Ending").gameObject;
        // Fixed at Awake from lifeTime.
        endingTime = lifeTime - 1;
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        owner = (Character)param[1];
        root = owner.transform;
        transform.position = root.position;
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        damageOnTouch.DamageCaused = (int)param[0];
        // Both Owner and OwnerScript point to the caster.
        damageOnTouch.Owner = owner.gameObject;
        damageOnTouch.OwnerScript = owner;

        model.SetActive(true);
        ending.SetActive(false);
        skillEnding = false;
        endingTimer = Time.time;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (root)
        {
            transform.position = root.position;
            // Pointing transform.right along the movement direction sets the z rotation.
            transform.right = owner.Controller.CurrentDirection;
            transform.localScale = owner.Orientation2D.IsFacingRight ? Vector3.one : new Vector3(-1, 1, 1);
            flip = transform.localScale.x;
            // The mirrored scale already turns the sprite around, so 180 is taken off z. Moving
            // left gives z 180, scale -1 and z 0, and the flipped sprite still faces left.
            transform.localEulerAngles = new Vector3(0, 0, transform.localEulerAngles.z - (flip == -1 ? 180 : 0));
        }
        // The ending swap runs whether or not root still exists.
        if (!skillEnding && Time.time - endingTimer >= endingTime)
        {
            skillEnding = true;
            model.SetActive(false);
            ending.SetActive(true);
        }
    }
}
