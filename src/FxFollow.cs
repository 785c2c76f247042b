/*
 * Keeps a pooled effect pinned to the transform passed as the first spawn parameter, and copies
 * its rotation when followDirection is set; if that transform is destroyed, the effect stays where
 * it last was.
 */
using UnityEngine;

public class FxFollow : FxBase
{
	public bool followDirection;
	protected Transform root;
	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		root = (Transform)param[0];
		transform.position = root.position;
		transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
		OnSpawn();
	}
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (root)
		{
			transform.position = root.position;
			if (followDirection)
			{
				transform.eulerAngles = root.eulerAngles;
			}
		}
	}
}
