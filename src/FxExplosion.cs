/*
 * Spawns a one-shot explosion whose contact damage comes from a DamageOnTouch. Params are
 * position, damage, critical rate and owning Character.
 */
using UnityEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class FxExplosion : FxBase
{
    /// <summary>
    /// 伤害碰撞
    /// </summary>
    DamageOnTouch damageOnTouch;

    public override void Awake()
    {
        damageOnTouch = GetComponent<DamageOnTouch>();
    }


    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        transform.position = (Vector3)param[0];
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        damageOnTouch.DamageCaused = (int)param[1];
        damageOnTouch.CriticalRate = (float)param[2];
        damageOnTouch.OwnerScript = (Character)param[3];
        // Owner is read from OwnerScript, so param[3] must be a non-null Character.
        damageOnTouch.Owner = damageOnTouch.OwnerScript.gameObject;
    }
}
