/*
 * Drives a flame-thrower effect that follows a character's transform, reshapes a polygon trigger
 * each frame so the flame stops at obstacles, and damages enemies inside it at a fixed interval.
 * OnSpawn takes the owner Character and a root transform, parents itself under the manager's fx
 * root and clears per-enemy state. OnUpdate calls FollowTarget before DynamicCollider, so the
 * raycasts start from the current pose. OnTriggerStay2D and OnTriggerExit2D share two maps keyed
 * by collider, and OnHide disables the collider and empties both maps before the instance is
 * reused.
 */
using DG.Tweening;

using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

using Spine;
using Spine.Unity;
using UnityEngine;
public class FxFlameThrower : FxBase
{
	public int minDamage = 2;
	public int maxDamage = 2;
	public float damageCDTime = 0.5f;
	public LayerMask ObstaclesLayerMask;
	private Map<Collider2D, float> enemyList = new Map<Collider2D, float>();//Collider和上次攻击的时间
	/// <summary>
	/// Caches each enemy's Health so repeat hits skip GetComponent; entries are added and removed
	/// together with enemyList.
	/// </summary>
	private Map<Collider2D, Health> enemyAIList = new Map<Collider2D, Health>();
	/// <summary>
	/// Polygon in local space: point 0 is the nozzle end, and points 1 to 3 are the lower, middle
	/// and upper far edge, which DynamicCollider rewrites every frame.
	/// </summary>
	private Vector2[] points = new Vector2[4]{new Vector2(0.5f, 0),new Vector2(5.5f, -1),new Vector2(5.5f, 0),new Vector2(5.5f, 1) };
	private PolygonCollider2D curCollider;
	private float offset=0.5f;
	private Character owner;
	private Transform root;
	private Transform realRoot;

	public override void Awake()
	{
		base.Awake();
		curCollider = GetComponent<PolygonCollider2D>();
	}

	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		isDestroyed = false;

		owner = (Character)param[0];
		root = (Transform)param[1];
		// The first child of root is the origin of all three obstacle raycasts.
		realRoot = root.GetChild(0);
		FollowTarget();
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		OnSpawn();

		curCollider.enabled = true;

		enemyList.Clear();
        enemyAIList.Clear();
    }

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (isDestroyed)
		{
			return;
		}
		FollowTarget();
		DynamicCollider();
	}

	private void FollowTarget()
	{
		transform.position = root.position;
		transform.eulerAngles = root.eulerAngles;
		// When root is mirrored by an x scale of -1, turning 180 degrees about Z makes
		// transform.right point the way the flame faces.
		if (root.localScale.x == -1)
		{ 
			transform.eulerAngles += Vector3.forward*180;
		}
	
    }

	private void DynamicCollider()
	{
		RaycastHit2D hit = MMDebug.RayCast(realRoot.position, transform.right-transform.up*0.2f, 5f, ObstaclesLayerMask, MMColors.Green, true);
		// A hit pulls the edge in to offset plus hit distance and narrows it in proportion, so a
		// hit at 2.5 gives (3, -0.5); with no hit the full 5.5 by 1 cone is kept.
		points[1] = hit.collider? new Vector2(offset +hit.distance,  - hit.distance /5):new Vector2(5.5f, -1);
		hit = MMDebug.RayCast(realRoot.position, transform.right, 5f, ObstaclesLayerMask, MMColors.Green, true);
		points[2] = hit.collider ? new Vector2(offset + hit.distance, 0) : new Vector2(5.5f, 0);
		hit = MMDebug.RayCast(realRoot.position, transform.right + transform.up * 0.2f, 5f, ObstaclesLayerMask, MMColors.Green, true);
		points[3] = hit.collider ? new Vector2(offset + hit.distance, hit.distance / 5) : new Vector2(5.5f, 1);
		curCollider.points = points;

	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.CompareTag("Enemy"))
		{
			if (enemyList.ContainsKey(collision))
			{
                // Damage repeats only once damageCDTime seconds have passed, so 0.5 gives about
                // two hits per second while the enemy stays inside.
                if (Time.time-enemyList[collision]>=damageCDTime)
				{
					enemyList[collision] = Time.time;//update last damage time
					if (owner.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
					{
						// Random.Range with ints excludes the upper bound, so maxDamage+1 lets
						// maxDamage itself be rolled.
						enemyAIList[collision].Damage(UnityEngine.Random.Range(minDamage, maxDamage+1), owner.gameObject, 0.1f, 0f, false, false, false,false,false);
					}
				}
			}
			else
			{
				// First contact records the time and damages at once, so the cooldown counts from
				// this hit.
				enemyList.Add(collision, Time.time);//add a new enemy

                Health enemyAI = collision.GetComponent<Health>();
                enemyAI.Damage(UnityEngine.Random.Range(minDamage, maxDamage + 1), owner.gameObject, 0.1f, 0f, false, false, false, false, false);
				enemyAIList.Add(collision, enemyAI);
            }
		}
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.CompareTag("Enemy"))
		{
			if (enemyList.ContainsKey(collision))
			{
				enemyList.Remove(collision);
				enemyAIList.Remove(collision);
			}
		}
	}
	public override void OnHide(bool isDespawnToPool = true)
	{
		curCollider.enabled = false;

        base.OnHide(isDespawnToPool);

		enemyList.Clear();
        enemyAIList.Clear();
    }

}
