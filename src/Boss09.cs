/*
 * Drives a boss that sweeps left and right along x and picks at random among three attacks: a
 * gatling burst ended by a timer, an aimed primary-gun shot and an unaimed primary-gun shot. The
 * two primary-gun shots are fired and ended through OnAttacking and OnAttackFinished.
 * _attackingType, set in Attack, tells those two callbacks which branch to run, so Attack must
 * come before them. Separately from Attack, Update fires effect 2 from every secondary gun on its
 * own timer. On death every gun animator gets Alive set to false.
 */
using System;
using Cinemachine;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class Boss09 : BossBase
{
	public Animator primaryGun;

	public Transform primaryGunShootPos;

	public Animator[] secondaryGun;

	public Transform[] secondaryGunShootPos;

	public Animator[] gatling;

	public GameObject[] gatlingMuzzle;

	private Transform primaryGunTransform;

	private Transform target;

	private float attack03Time = 5f;

	private float attack03Timer;

	private void Start()
	{
		primaryGunTransform = primaryGun.transform;
		target = MMSingleton<LevelManager>.Instance.Player.transform;
		// Slides 10 units left over 2.5 seconds, then yo-yos 20 units right and back forever at 5
		// seconds per leg; starting at x = 0 it swings between -10 and 10.
		base.transform.DOMoveX(base.transform.position.x - 10f, 2.5f).OnComplete(delegate
		{
			base.transform.DOMoveX(base.transform.position.x + 20f, 5f).SetLoops(-1, LoopType.Yoyo);
		});
	}

	protected override void Initialization()
	{
		base.Initialization();
		// Runs from Awake, so the first secondary volley comes 2 seconds after spawn, replacing
		// the field's starting 5; later gaps are drawn in Update.
		attack03Timer = Time.time;
		attack03Time = 2f;
	}

	public override void Attack()
	{
		int attackType;
		// Redraws until the type differs from the last one and is not 2, which only Update fires.
		do
		{
			attackType = UnityEngine.Random.Range(0, _attackFxList.Length);
		}
		while (attackType == _attackingType || attackType == 2);
		_attackingType = attackType;
		_isAttacking = true;
		MMPersistentSingleton<SoundManager>.Instance.PlaySound(_attackSfxList[_attackingType], Vector3.zero);
		switch (_attackingType)
		{
		case 0:
		{
			for (int j = 0; j < gatlingMuzzle.Length; j++)
			{
				gatlingMuzzle[j].SetActive(value: true);
			}
			Singleton<FxManager>.Get().SpawnFx(_attackFxList[_attackingType], base.transform);
			// The gatling branch ends on a 5-second timer rather than from a gun animation.
			Invoke("OnAttackFinished", 5f);
			break;
		}
		case 1:
		{
			Vector3 playerToGun = primaryGunTransform.position - target.position;
			// Angle in degrees of the gun-minus-player vector measured from +y, negated for a z
			// rotation; with the player 3 right of and 3 below the gun the vector is (-3, 3),
			// Atan2 gives -45 degrees and z is 45, already at the clamp limit.
			float z = 0f - Mathf.Atan2(playerToGun.x, playerToGun.y) * 57.29578f;
			primaryGunTransform.DOLocalRotate(Vector3.forward * Mathf.Clamp(z, -45f, 45f), 0.16f);
			primaryGun.SetTrigger("Attacking");
			break;
		}
		case 3:
		{
			primaryGun.SetTrigger("Attacking");
			break;
		}
		}
	}

	public override void OnAttacking()
	{
		switch (_attackingType)
		{
		case 1:
			UnityEngine.Object.Instantiate(_attackFxList[_attackingType], primaryGunShootPos.position, Quaternion.Euler(primaryGunTransform.localEulerAngles));
			break;
		case 3:
			UnityEngine.Object.Instantiate(_attackFxList[_attackingType], primaryGunShootPos.position, Quaternion.identity);
			break;
		}
	}

	public override void OnAttackFinished()
	{
		switch (_attackingType)
		{
		case 0:
		{
			for (int i = 0; i < gatlingMuzzle.Length; i++)
			{
				gatlingMuzzle[i].SetActive(value: false);
			}
			break;
		}
		case 1:
		{
			primaryGunTransform.DOLocalRotate(Vector3.zero, 0.16f);
			break;
		}
		}
		_isAttacking = false;
	}

	public override void OnDieStarted()
	{
		base.OnDieStarted();
		primaryGun.SetBool("Alive", value: false);
		for (int i = 0; i < secondaryGun.Length; i++)
		{
			secondaryGun[i].SetBool("Alive", value: false);
		}
		for (int i = 0; i < gatling.Length; i++)
		{
			gatling[i].SetBool("Alive", value: false);
		}
	}

	private void Update()
	{
		if (Time.time - attack03Timer >= attack03Time)
		{
			for (int i = 0; i < secondaryGunShootPos.Length; i++)
			{
				// Each secondary muzzle gets its own copy of effect 2; the next volley is then 8
				// to 10 seconds away.
				Singleton<FxManager>.Get().SpawnFx(_attackFxList[2], _character, secondaryGunShootPos[i]);
			}
			attack03Timer = Time.time;
			attack03Time = UnityEngine.Random.Range(8f, 10f);
		}
	}
}
