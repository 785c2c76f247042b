/*
 * On hiding, spawns BulletFx 0.8 units up with inclusive random damage from MinDamage to
 * MaxDamage, owned by the player.
 */
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class FxBlackDragonWaveSmoke : FxBase
{
	public int MinDamage;
	public int MaxDamage;
	public GameObject BulletFx;

	public override void OnHide(bool isDespawnToPool = true)
	{
		base.OnHide(isDespawnToPool);

		Singleton<FxManager>.Get().SpawnFx(BulletFx, transform.position + Vector3.up * 0.8f, Random.Range(MinDamage, MaxDamage + 1), MMSingleton<LevelManager>.Instance.Player);
	}
}
