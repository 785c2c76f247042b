/*
 * Creates a ring of damaging bullets that follows a character. The bullet count comes from a saved
 * artifact level, and each bullet's DamageOnTouch is assigned to that character when spawned.
 */
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class FxBallLightning : FxBase
{
	Transform root = null;
	Transform bullets;
	DamageOnTouch[] damageOnTouchs;

	public override void Awake()
	{
		base.Awake();
		bullets = transform.Find("Root");

		// The first count children are placed with CalcTangentPointByCircleAngle using index,
		// count and 3. The remaining children stay hidden.
		int count = ES3.Load<int>("TemporaryArtifact71Lv");
		for (int i = 0; i < bullets.childCount; i++)
		{
			if (i < count)
			{
				bullets.GetChild(i).localPosition = MyTools.CalcTangentPointByCircleAngle(i, count, 3);
			}
			else
			{
				bullets.GetChild(i).gameObject.SetActive(false);
			}
		}

		damageOnTouchs = GetComponentsInChildren<DamageOnTouch>();
	}

	/// <summary>
	/// param[0] must be the Character to follow. Unlike FxBase.OnSpawn, this method does not reset
	/// the realtime or delay fields.
	/// </summary>
	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;

		root = ((Character)param[0]).transform;
		transform.position = root.position;

		MyTools.AddChild_ClearNothing(transform, Singleton<FxManager>.Get().fxRoot);

		OnSpawn();

		for (int i = 0; i < damageOnTouchs.Length; i++)
		{
			damageOnTouchs[i].Owner = ((Character)param[0]).gameObject;
			damageOnTouchs[i].OwnerScript = ((Character)param[0]);
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// The ring stops following once the followed transform has been destroyed.
		if (root)
		{
			transform.position = root.position;
		}
	}
}
