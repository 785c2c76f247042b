/*
 * Flies a missile in two phases. First it heads for a random point above where it spawned at speed
 * 10; one second later it heads for a random point near the player at speed 25 and spawns a mark
 * effect there. Each frame it moves with MoveTowards and turns to face its motion since the last
 * frame, and in the second phase it plays the hit feedback and hides itself on arrival.
 */
using ND_VariaBULLET;

using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
public class FxMissile : FxBase
{
	public Vector3 targePos;
	public GameObject mark;
	public float movespeed;
	public float rotatespeed;
	private DamageOnTouch damageOnTouch;
	private Vector2 prevShotPos;
	private bool followPlayer=false;
	public override void Awake()
	{
		damageOnTouch = GetComponent<DamageOnTouch>(); 
    }

	public override void OnSpawn(params object[] param)
	{
		base.OnSpawn(param);
		transform.localEulerAngles = (Vector3)param[1];
		Fire();
	}
	
	private void Fire()
    {
		followPlayer = false;
		movespeed = 10;
		// The first target is offset by x in -10 to 10 and y in 7.5 to 10 from the spawn position.
		targePos = transform.position + new Vector3(Random.Range(-10f, 10f), Random.Range(7.5f, 10));
		Invoke("RandomTarget", 1);
    }
	private void RandomTarget()
    {
		followPlayer = true;
		movespeed = 25;
		// The target is fixed when this runs, so later player movement does not change it.
		targePos = MMSingleton<LevelManager>.Instance.Player.transform.position + new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f));
		Singleton<FxManager>.Get().SpawnFx(mark, targePos);
    }

	protected override void OnUpdate()
	{
		base.OnUpdate();
		FollowTarget();
    }

	private void FollowTarget()
    { 
		transform.position = Vector3.MoveTowards(transform.position, targePos, Time.deltaTime* movespeed);
		Vector3 velocity = (Vector2)transform.position - prevShotPos;
		transform.rotation = ND_VariaBULLET.CalcObject.VectorToRotationSlerp(transform.rotation, velocity, rotatespeed);
		prevShotPos = transform.position;
        // Only the second phase ends the missile; reaching the first point just holds it there
        // until RandomTarget runs.
        if (followPlayer && Vector3.Distance(targePos, transform.position)<=0.15f)
        {
            damageOnTouch.HitDamageableFeedback?.PlayFeedbacks(transform.position, 1.0f);
            OnHideImmediate(true);
		}
    }

}
