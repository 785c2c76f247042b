/*
 * Keeps an impact effect at the end of a beam: each frame it is placed along start's right axis,
 * flipped when start is mirrored, at the current distance between start and end.
 */
using UnityEngine;
using MoreMountains.Tools;
public class FxLaserExplosion : FxBase
{
	protected Transform start;
	protected Transform end;

	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		start = (Transform)param[0];
		end = (Transform)param[1];
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		OnSpawn();
	}
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (start)
		{
			// Example: start at the origin with a negative x scale and end 4 units away puts the
			// effect 4 units along -right.
			transform.position = start.position+ start.right.normalized * Mathf.Sign(start.lossyScale.x) * Vector3.Distance(end.position, start.position);
        }
	}
}
