/*
 * Places a rune that waits for a living enemy within Distance, then homes in on it. It explodes on
 * arrival, on touching any Enemy-tagged collider, or when its target dies. CheckTarget picks one
 * target per flight by scanning the EnemyManager list, and Absorb moves toward that target each
 * frame. Every ending goes through OnHideImmediate, which clears the target and calls Explode, and
 * the isExploded flag makes the Explosion effect spawn once per spawn.
 */
using DG.Tweening;

using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

using UnityEngine;
public class FxIceRune : FxBase
{
	public GameObject Explosion;
	public float Distance=5f;
	public float Speed = 10f;
	protected Vector3 dir;
	protected Transform _target = null;
	protected Character _targetScript = null;
	protected bool isExploded;
	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		transform.position = (Vector3)param[0];
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		isExploded = false;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		CheckTarget();
		Absorb();
	}

	private void Absorb()
	{
		if (_target)
		{
			dir = (_target.position - transform.position).normalized;
			transform.position += dir* Time.deltaTime * Speed;
			// Getting within 0.5 units of the target counts as arrival.
			if (Vector3.Distance(transform.position, _target.position)<=0.5f)
			{
				OnHideImmediate(true);
			}
		}
		// This also covers a target that dies while the rune is still travelling.
		if (_targetScript && _targetScript.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
		{
			OnHideImmediate(true);
        } 
    }

	private void CheckTarget()
	{
		if (_target)
		{
			return;
		}
		// The first living enemy in list order that is within Distance is chosen, which is not
		// always the closest one.
		for (int i = 0; i < Singleton<EnemyManager>.Get().EnemyList.Count; ++i)
		{
			if (Singleton<EnemyManager>.Get().EnemyList[i] && Singleton<EnemyManager>.Get().EnemyList[i].ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
			{
				if (Vector3.Distance(transform.position, Singleton<EnemyManager>.Get().EnemyList[i].transform.position) <= Distance)
				{
					_target = Singleton<EnemyManager>.Get().EnemyList[i].transform;
					_targetScript = Singleton<EnemyManager>.Get().EnemyList[i];
					break;
				}
			}
		}

	}
	private void Explode()
	{
		if (isExploded)
		{
			return;
		}
		isExploded = true;

		Singleton<FxManager>.Get().SpawnFx(Explosion, transform.position);
    }

	public override void OnHideImmediate(bool isDespawnToPool = true)
	{
		base.OnHideImmediate(isDespawnToPool);

        _target = null;
        _targetScript = null;
        Explode();
	}
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (isExploded)
		{
			return;
		}

		if (collision.CompareTag("Enemy"))
		{
			OnHideImmediate(true);
        }
	}
}
