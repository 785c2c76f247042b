/*
 * Drops a damaging area at the player's current position. Its circle collider is live only for a
 * window: off at spawn, on after enableTime seconds, and off again disableTime seconds later. The
 * owner Character passed as the first parameter becomes the DamageOnTouch owner, and the damage
 * component is registered with EnemyBulletManager.
 */
using System.Collections;
using System.Collections.Generic;

using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

using UnityEngine;
public class FxMeteorite : FxBase
{
	private CircleCollider2D circleCollider;
	private DamageOnTouch damageOnTouch;
	public float enableTime;
	public float disableTime;
	public override void Awake()
	{
		circleCollider = GetComponent<CircleCollider2D>();
		damageOnTouch = GetComponent<DamageOnTouch>();
    }

	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;

		circleCollider.enabled = false;

		Character owner = (Character)param[0];
		damageOnTouch.Owner = owner.gameObject;
		damageOnTouch.OwnerScript = owner;
		transform.position = MMSingleton<LevelManager>.Instance.Player.transform.position;
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		Singleton<EnemyBulletManager>.Get().AddBullet(damageOnTouch);

		// The waits use scaled time; enableTime 1 and disableTime 0.2 give damage from 1 s to 1.2
		// s after spawn.
		StartCoroutine(EnableCollider());
    }

	private IEnumerator EnableCollider()
	{
		yield return new WaitForSeconds(enableTime);
		circleCollider.enabled = true;
		yield return new WaitForSeconds(disableTime);
        circleCollider.enabled = false;
    }
}
