/*
 * Boss whose Attack picks a random effect index different from the previous one, then lets
 * BossBase play it.
 */
using UnityEngine;

public class Boss10 : BossBase
{
	public override void Attack()
	{
		int attackType;
		do
		{
			attackType = UnityEngine.Random.Range(0, _attackFxList.Length);
		}
		while (attackType == _attackingType);
		_attackingType = attackType;
		base.Attack();
	}
}
