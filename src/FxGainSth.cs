/*
 * Animates a number of child icons that burst outward and then fly to a destination, on unscaled
 * time so the animation runs while the game is paused. The spawn parameters are the parent
 * transform, a local start position, a local end position and a count, and children beyond the
 * count are hidden.
 */
using Coffee.UIExtensions;
using UnityEngine;
using DG.Tweening;
using MoreMountains.TopDownEngine;

public class FxGainSth : FxBase
{
	private Transform root;
	public override void Awake()
	{
		root = transform.Find("root");
	}

	public override void OnSpawn(params object[] param)
	{
		lifeTimer = lifeTime;
		isDestroyed = false;
		lifeTimerRealTime = Time.realtimeSinceStartup;
		_timeAtLastFrame = Time.realtimeSinceStartup;
		_hideTimeAtLastFrame = 0;

		transform.SetParent((Transform)param[0]);
		transform.localPosition = (Vector3)param[1];
		transform.localScale = Vector3.one;
		int cnt = (int)param[3];
		for (int i = 0; i < cnt; ++i)
		{
			root.GetChild(i).localPosition = Vector3.zero;
			root.GetChild(i).gameObject.SetActive(true);
			root.GetChild(i).DOLocalMove(UnityEngine.Random.insideUnitCircle * 300, 0.35f).SetEase(Ease.OutCirc).SetUpdate(true);
			// The end point is taken relative to the start position where the effect sits, and
			// each child's flight starts 25 ms after the one before it; child 3 starts at 0.35 +
			// 0.075 = 0.425 s.
			root.GetChild(i).DOLocalMove((Vector3)param[2]-(Vector3)param[1], 0.5f).SetDelay(0.35f+0.025f*i).SetEase(Ease.OutQuad).SetUpdate(true);
		}
		for (int i = cnt; i < root.childCount; ++i)
		{
			root.GetChild(i).gameObject.SetActive(false);
		}

	}
}
