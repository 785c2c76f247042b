/*
 * Freezes each Enemy-tagged collider that enters the explosion's trigger, by spawning a FreezeFx
 * on it and passing that effect to the enemy's CharacterMovement.Freeze.
 */
using System.Collections.Generic;

using MoreMountains.TopDownEngine;

using UnityEngine;

public class FxIceRuneExplosion : FxBase
{
	private List<Collider2D> enemyList = new List<Collider2D>();
	public GameObject FreezeFx;

	public override void OnSpawn(params object[] param)
	{
		base.OnSpawn(param);
		enemyList.Clear();
    }
    private void OnTriggerEnter2D(Collider2D collision)
	{
		if (!collision.CompareTag("Enemy")) { return; }
		// The list is cleared on each spawn, so a collider is frozen once per explosion even if it
		// leaves and comes back in.
		if (enemyList.Contains(collision)) { return; }
		enemyList.Add(collision);

		FxBase freezeEffect = Singleton<FxManager>.Get().SpawnFx(FreezeFx, collision.transform);
		collision.GetComponent<CharacterMovement>().Freeze(freezeEffect);
	}
}
