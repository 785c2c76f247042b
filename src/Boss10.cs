using UnityEngine;

public class Boss10 : BossBase
{
	/// <summary>
	/// Picks any attack type other than the previous one; a one-entry list loops forever.
	/// </summary>
	public override void Attack()
	{
		int num;
		do
		{
			num = UnityEngine.Random.Range(0, _attackFxList.Length);
		}
		while (num == _attackingType);
		_attackingType = num;
		base.Attack();
	}
}
