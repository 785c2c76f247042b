/*
 * Relays animation events to the nearest BossBase up its hierarchy, found once in Awake, so the
 * boss's attack and death callbacks run in step with its animations.
 */
using UnityEngine;

public class BossAnimationEvent : MonoBehaviour
{
	private BossBase bossBase;

	private void Awake()
	{
		bossBase = GetComponentInParent<BossBase>();
	}

	public void OnAttackStarted()
	{
		bossBase.OnAttackStarted();
	}

	public void OnAttacking()
	{
		bossBase.OnAttacking();
	}

	public void OnAttackFinished()
	{
		bossBase.OnAttackFinished();
	}

	public void OnDieStarted()
	{
		bossBase.OnDieStarted();
	}
}
