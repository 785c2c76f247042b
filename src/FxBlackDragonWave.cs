/*
 * Drives a homing projectile. It turns toward a random living enemy every frame and moves at a
 * fixed speed, picking a new enemy whenever its target is missing or dead. The model appears 0.1 s
 * after spawning and is hidden again before the pooled hide runs.
 */
using System.Collections;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class FxBlackDragonWave : FxBase
{
	public float speed;
	public float trackRotationSpeed;
	GameObject model;
	DamageOnTouch damageOnTouch;
	public Character target;
	Vector3 targetPos;
	float flip;

	/// <summary>
	/// base.Awake is not called, so FxBase's particle-system lookup does not run for this effect.
	/// </summary>
	public override void Awake()
	{
		model = transform.Find("Model").gameObject;
		damageOnTouch = GetComponent<DamageOnTouch>();
	}

	/// <summary>
	/// Parameters are position, damage (int) and owner Character, in that order. The owner is
	/// assigned only while DamageOnTouch has none, so a pooled instance keeps its first owner.
	/// </summary>
	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;

		MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

		transform.position = (Vector3)param[0];
		damageOnTouch.DamageCaused = (int)param[1];
		if (!damageOnTouch.Owner)
		{
			damageOnTouch.Owner = ((Character)param[2]).gameObject;
			damageOnTouch.OwnerScript = ((Character)param[2]);
		}
		damageOnTouch.BlackDragonWave = true;

		//获取目标
		target = Singleton<EnemyManager>.Get().GetRandomEnemy();
		if (target && target.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
		{
			// Aims 0.75 units above the enemy's pivot.
			targetPos = target.transform.position + Vector3.up * 0.75f;
			transform.right = (targetPos - transform.position).normalized;
			// When the target lies to the left, the model is mirrored on x and turned 180 degrees.
			// Movement multiplies transform.right by flip, so the projectile still travels toward
			// the target.
			transform.localScale = (targetPos.x - transform.position.x) > 0 ? Vector3.one : new Vector3(-1, 1, 1);
			flip = transform.localScale.x;
			transform.localEulerAngles = new Vector3(0, 0, transform.localEulerAngles.z + (flip == -1 ? 180 : 0));
		}
		else
		{
			// With no living enemy, the projectile faces and moves along world +x.
			transform.localEulerAngles = Vector3.zero;
			transform.localScale = Vector3.one;
			flip = 1;
		}


		StartCoroutine(DelayShowModel());
	}



	IEnumerator DelayShowModel()
	{
		yield return new WaitForSeconds(0.1f);
		model.SetActive(true);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (target && target.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
		{
			targetPos = target.transform.position + Vector3.up * 0.75f;
			transform.right = (targetPos - transform.position).normalized;
			transform.localScale = (targetPos.x - transform.position.x) > 0 ? Vector3.one : new Vector3(-1, 1, 1);
			flip = transform.localScale.x;
			transform.localEulerAngles = new Vector3(0, 0, transform.localEulerAngles.z + (flip == -1 ? 180 : 0));
		}
		else
		{
			// A lost target is only replaced here. Movement this frame keeps the previous heading.
			target = Singleton<EnemyManager>.Get().GetRandomEnemy();
		}

		transform.position += transform.right * flip * speed * Time.deltaTime;
	}

	public override void OnHide(bool isDespawnToPool = true)
	{
		model.SetActive(false);
		base.OnHide(isDespawnToPool);
	}
}
