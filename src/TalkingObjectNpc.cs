/*
 * Hides the current view, then opens this NPC's interaction: fixed indices open the wiki, fitting
 * room or skill upgrade screens, and others open a talking dialog when allowed. CallBack removes
 * the NPC with an effect and a shrink-and-rise tween.
 */
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class TalkingObjectNpc : TalkingObject
{
	public int npcIndex;

	public int uiIndex;

	public GameObject callbackFx;

	private BoxCollider2D boxCollider2D;

	private void Awake()
	{
		boxCollider2D = GetComponent<BoxCollider2D>();
	}

	protected override void Talking()
	{
		Singleton<UINotify>.Get().SendNotification(UIEvent.HideView);
		switch (npcIndex)
		{
		case 14:
			Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Wiki);
			break;
		case 15:
			MMSingleton<ColonyManager>.Instance.MoveToFittingRoom();
			break;
		case 16:
			Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_SkillUpgrade);
			break;
		default:
			// The saved arrays are indexed by npcIndex - 1, so NPC 3 reads element 2; the dialog
			// opens outside scene_game, for a locked NPC, or when its talking index is 1.
			if (!Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game") || !ES3.Load<bool[]>("NpcUnlock")[npcIndex - 1] || ES3.Load<int[]>("NpcTalkingIndex")[npcIndex - 1] == 1)
			{
				Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Talking);
				Singleton<UINotify>.Get().SendNotification(UIEvent.InitTalking, npcIndex, uiIndex, this);
			}
			break;
		}
	}

	public void CallBack()
	{
		// With the collider off, no further trigger events arrive; after a 1-second delay the NPC
		// shrinks to nothing while rising 1 unit over 0.5 seconds.
		boxCollider2D.enabled = false;
		Singleton<FxManager>.Get().SpawnFx(callbackFx, base.transform.position);
		base.transform.DOScale(Vector3.zero, 0.5f).SetDelay(1f);
		base.transform.DOLocalMoveY(base.transform.localPosition.y + 1f, 0.5f).SetDelay(1f);
	}
}
