/*
 * Runs an NPC conversation panel. InitTalking loads the NPC's saved progress, splits that NPC's
 * dialogue rows into numbered groups, and shows the current group's line with up to two choices.
 * It can also show a quest panel of required items and a reward. SelectBranch acts on the chosen
 * row's jump value: it moves to another group, closes the panel, turns in the quest or plays a
 * reward video. CheckQuest compares required counts against LootManager's stock and recolours the
 * quest choice. Saved per-NPC arrays are read at NPC number minus one, and OnInit and DestroyEvent
 * bracket the panel by blocking and then restoring player input.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ES3Types;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class TalkingView : BaseView
{
   	private Image npchead;
    private Animator npcanimator;
    private Text npcname;
    private Text npccontent;
	private GameObject questroot;
    /// <summary>
    /// Four quest slots, one for each of the quest's item1 to item4 fields.
    /// </summary>
    private GameObject[] quest = new GameObject[4];
    private NovaButton[] questbtn = new NovaButton[4];
    private Image[] questicon = new Image[4];
    private Text[] questcount = new Text[4];
    private GameObject rewardroot;
    private Image rewardicon;
    private Text rewardcontent;
    /// <summary>
    /// Slots 0 and 1 are dialogue choices filled from the scene's branch list. Slot 2 is the
    /// separate extra-UI button, which has no icon, so only two icons are kept.
    /// </summary>
    private GameObject[] branch = new GameObject[3];
    private Button[] branchbtn = new Button[3];
    private Image[] branchicon = new Image[2];
    private Text[] branchcontent = new Text[3];
    private Button cancelbtn;

    private RectTransform rect;
    
    private NpcData npcData;
    private bool[] npcUnlock;
    /// <summary>
    /// Per-NPC dialogue set number loaded from save. Advancing it after a quest turn-in makes the
    /// next conversation load the following set.
    /// </summary>
    private int[] talkingIndex;
    private List<StTalking> stTalkings;
    /// <summary>
    /// Dialogue rows grouped by their talking number. Group g sits at index g-1; row 0 is the NPC's
    /// line and rows 1 and 2 are the selectable choices.
    /// </summary>
    private List<List<StTalking>> stTalkingBranchs;
    /// <summary>
    /// 1-based number of the group currently shown.
    /// </summary>
    private int talkingSubIndex;
    /// <summary>
    /// Per-NPC flag saying the conversation sits on a quest group. While it is set, InitTalking
    /// reopens at talkingQuestIndex instead of group 1.
    /// </summary>
    private bool[] talkingState;
    private int talkingQuestIndex;
    private string talkingRefresh = "refreshtalking";
    private StQuest stQuest;
    private int extraUIIndex;
    
    /// <summary>
    /// Required item ids and counts of the current quest, in slot order, holding only its nonzero
    /// item entries. CheckQuest and the turn-in deduction read the two lists pairwise.
    /// </summary>
    private List<int> questLootId=new List<int>();
    private List<int> questLootCount = new List<int>();
    
    private CardView cardView;
    /// <summary>
    /// Set by CheckQuest; the quest turn-in in SelectBranch goes ahead only while this is true.
    /// </summary>
    private bool questCompleted;
    private TalkingObjectNpc npc;

    private void Awake()
    {
	    npchead = GetChildComponent<Image>("talking/headmask/head");
		npcanimator = npchead.GetComponent<Animator>();
        npcname = GetChildComponent<Text>("talking/name");
        npccontent = transform.Find("talking/content").GetComponent<Text>();
        
        questroot = GetChild("talking/list/quest");
        Transform tempquestItems = GetChild("items",questroot, true).transform;
        // Each quest slot captures its own index in temp, so pressing shows that slot's item card
        // and releasing closes it.
        for (int i = 0; i < tempquestItems.childCount; i++)
        {
            quest[i] = tempquestItems.GetChild(i).gameObject;
            int temp = i;
            questbtn[i] = quest[i].GetComponent<NovaButton>();
            questbtn[i].onPointDown = new Action(() => { OnPressedDown(temp); });
            questbtn[i].onPointUp = new Action(() => { OnPressedUp(); });
            questicon[i] = GetChildComponent<Image>("icon",quest[i], true);
            questcount[i] = GetChildComponent<Text>("count",quest[i], true);
        }

        rewardroot = GetChild("talking/reward");
        rewardicon = GetChildComponent<Image>("icon",GetChild("item1", rewardroot), true);
        rewardcontent = GetChildComponent<Text>("content",GetChild("item1", rewardroot), true);
        
        Transform tempBranch = GetChild("talking/list/branch").transform;
        for (int i = 0; i < tempBranch.childCount; i++)
        {
            branch[i] = tempBranch.GetChild(i).gameObject;
            int temp = i;
            branchbtn[i] = GetChildComponent<Button>("bg",branch[i], true);
            branchbtn[i].onClick.AddListener(() => {SelectBranch(temp); });
            branchicon[i] = GetChildComponent<Image>("icon", branch[i], true);
            branchcontent[i] = GetChildComponent<Text>("content",branch[i], true);
        }

        // Overwrites slot 2 with the extra-UI button, so SelectBranch(2) opens the view chosen by
        // extraUIIndex.
        branch[2]= GetChild("talking/branch_ui");
        branchbtn[2] = GetChildComponent<Button>("bg",branch[2], true);
        branchbtn[2].onClick.AddListener(() => {SelectBranch(2); });
        branchcontent[2] = GetChildComponent<Text>("content", branch[2], true);
        
        cancelbtn = GetChildComponent<Button>("talking/cancelbtn");
        cancelbtn.onClick.AddListener(()
            => { Destroy(true); });
        rect = GetComponent<RectTransform>();

        doTweenId = "talking";
    }

    protected override void ViewBind()
    {
	    base.ViewBind();
	    RegisterAction(nameof(TalkingViewAction));
    }

    protected override void OnInit()
    {
	    base.OnInit();
	    // Blocks input and zeroes movement so the player stops while talking. The
	    // player-controller lock and weapon stop apply only in the game scene, and DestroyEvent
	    // undoes these steps.
	    InputManager.InputBlock = true;
	    InputManager.Instance.SetMovement(Vector2.zero);
	    if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
	    {
		    LevelManager.Instance.Player.Controller.FreeMovement = false;
		    LevelManager.Instance.Player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
	    }
	    Singleton<UINotify>.Get().SendNotification(UIEvent.HideView);
    }

    public void InitTalking(int npcIndex, int extraUIIndex, TalkingObjectNpc npc)
    {
	    npcData = NpcManager.GetNpcData(npcIndex);
	    
	    //获取当前人物对话
	    npcUnlock = ES3.Load<bool[]>("NpcUnlock");
	    talkingIndex = ES3.Load<int[]>("NpcTalkingIndex");
	    // Loads the rows for this NPC's current dialogue set. npcIndex is 1-based, so every
	    // per-NPC array is read at npcIndex - 1.
	    stTalkings = LocalDataService.GetStTalkingByIndex(npcIndex, talkingIndex[npcIndex - 1]);
	    
	    stTalkingBranchs = new List<List<StTalking>>();
	    stQuest = null;
	    // Rows must arrive ordered by talking number, with the first row at 1. A row whose talking
	    // equals branchNumber opens a new group, and every row goes into the newest group. For
	    // talking values 1,1,1,2,2 this gives groups [r0,r1,r2] and [r3,r4], and branchNumber ends
	    // at 3.
	    int branchNumber = 1;
	    for (var i = 0; i < stTalkings.Count; i++)
	    {
		    if (stTalkings[i].talking == branchNumber)
		    {
			    stTalkingBranchs.Add(new List<StTalking>());
			    branchNumber++;
		    }
		    stTalkingBranchs[branchNumber - 2].Add(stTalkings[i]);
		    // A row carrying a quest id marks its group as the quest group and loads the quest
		    // definition, whose ids are 1-based. If several rows carry one, the last wins.
		    if (stTalkings[i].quest != 0)
		    {
			    talkingQuestIndex = stTalkings[i].talking;
			    this.stQuest = Singleton<DataManager>.Get().StQuest[stTalkings[i].quest-1];
		    }
	    }
	    
	    talkingState = ES3.Load<bool[]>("NpcTalkingState");
	    // Resumes on the quest group if the saved flag is set; otherwise starts at group 1.
	    talkingSubIndex = talkingState[npcIndex - 1] ? talkingQuestIndex : 1;

	    npchead.sprite = npcData.Icon;
	    npchead.SetNativeSize();
	    npcanimator.runtimeAnimatorController = npcData.Animator;
	    npcname.text = npcData.Name;
	    InitBranch();
	    questroot.SetActive(talkingState[npcIndex - 1]);
	    rewardroot.SetActive(talkingState[npcIndex - 1]);
	    //任务类型对话
	    if (stQuest != null)
	    {
		    questLootId.Clear();
		    questLootCount.Clear();
		    // A zero item id hides its slot. Shown slots read owned/needed; for example, 2 owned
		    // of 5 needed reads 2/5 in the not-enough colour.
		    for (var i = 0; i < quest.Length; i++)
		    {
			    int lootId = 0;
			    int count = 0;
			    switch (i)
			    {
				    case 0:
					    lootId = stQuest.item1;
					    count = stQuest.count1;
					    break;
				    case 1:
					    lootId = stQuest.item2;
					    count = stQuest.count2;
					    break;
				    case 2:
					    lootId = stQuest.item3;
					    count = stQuest.count3;
					    break;
				    case 3:
					    lootId = stQuest.item4;
					    count = stQuest.count4;
					    break;
			    }

			    if (lootId!=0)
			    {
				    this.quest[i].SetActive(true);
				    questicon[i].sprite = LootManager.GetLootData(lootId).Icon;
				    questcount[i].text = LootManager.lootList[lootId-1] + "/" + count;
				    questcount[i].color = LootManager.lootList[lootId-1] >= count
					    ? UIConstants.Color_UI_Loot_Enough
					    : UIConstants.Color_UI_Loot_NotEnough;
				    questLootId.Add(lootId);
				    questLootCount.Add(count);
			    }
			    else
			    {
				    this.quest[i].SetActive(false);
			    }
		    }
		    
		    switch (stQuest.RewardType)
		    {
			    case RewardType.RewardType_Npc:
				    rewardicon.sprite = npcData.Icon;
				    break;
			    case RewardType.RewardType_SpaceEssence:
				    rewardicon.sprite = Singleton<UIManager>.Get().UIDefine.SpaceEssenceSprite;
				    break;
			    case RewardType.RewardType_SoulEssence:
				    rewardicon.sprite = Singleton<UIManager>.Get().UIDefine.SoulEssenceSprite;
				    break;
		    }
		    rewardcontent.text = stQuest.rewardcontent;
		    // Completion is evaluated here only when resuming on the quest group. Otherwise
		    // SelectBranch calls CheckQuest once a choice leads there.
		    if (talkingState[npcIndex - 1])
		    {
			    CheckQuest();
		    }
	    }

	    this.extraUIIndex = extraUIIndex;
	    // The extra button appears only for a nonzero extra view index.
	    branch[2].SetActive(extraUIIndex!=0);
	    branchcontent[2].text = npcData.UIButtonContent;
	    this.npc = npc;
    }

    /// <summary>
    /// Handles choice 0 or 1, which is row index+1 of the current group, or the extra-UI button
    /// (2). The choice's jump decides the action: -1 closes, 666 turns in the quest, 999 plays a
    /// reward video, and any other value is the 1-based group to show next.
    /// </summary>
    public void SelectBranch(int index)
    {
	    switch (index)
	    {
		    case 0:
		    case 1:
		    {
			    //结束
			    if (stTalkingBranchs[talkingSubIndex - 1][index + 1].jump == -1)
			    {
				    Destroy(true);
				    return;
			    }
			    //任务
			    if (stTalkingBranchs[talkingSubIndex - 1][index + 1].jump == 666)
			    {
				    //任务完成
				    if (questCompleted)
				    {
					    // An NPC reward unlocks that NPC and calls back the scene NPC. Essence
					    // rewards are added to the saved total and broadcast so counters refresh.
					    switch (stQuest.RewardType)
					    {
						    case RewardType.RewardType_Npc:
							    npcUnlock[npcData.ID - 1] = true;
							    ES3.Save<bool[]>("NpcUnlock",npcUnlock);
							    this.npc.CallBack();
							    break;
						    case RewardType.RewardType_SpaceEssence:
							    int spaceEssence = ES3.Load<int>("SpaceEssence") + stQuest.rewardcount;
							    ES3.Save<int>("SpaceEssence",spaceEssence);
							    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin,spaceEssence);
							    break;
						    case RewardType.RewardType_SoulEssence:
							    int soulEssence = ES3.Load<int>("SoulEssence") + stQuest.rewardcount;
							    ES3.Save<int>("SoulEssence",soulEssence);
							    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSoul,soulEssence);
							    break;
					    }
					    //任务扣除
					    for (var i = 0; i < questLootId.Count; i++)
					    {
						    LootManager.lootList[questLootId[i]-1] -= questLootCount[i];
					    }
					    LootManager.Save();
                    
					    // Advancing the dialogue set and clearing the quest flag makes this NPC's
					    // next conversation start the following set at group 1.
					    talkingIndex[npcData.ID - 1]++;
					    ES3.Save<int[]>("NpcTalkingIndex",talkingIndex);
					    talkingState[npcData.ID - 1] = false;
					    ES3.Save<bool[]>("NpcTalkingState",talkingState);
					    Destroy(true);
					    Singleton<UINotify>.Get().SendNotification(UIEvent.PlayMissionCompleteFx);
				    }
				    //任务未完成
				    else
				    {
					    // An unfinished quest only replays the tips tween.
					    DOTween.Restart("tips");
				    }
				    return;
			    }
			    //广告
			    if (stTalkingBranchs[talkingSubIndex - 1][index + 1].jump == 999)
			    {
				    // Grants the same reward and dialogue progress as a completed turn-in, but
				    // without checking or deducting the required items. The panel closes right
				    // after the video is requested.
				    AdManager.Get().PlayRewardVideo(()=>
				    {
					    switch (stQuest.RewardType)
					    {
						    case RewardType.RewardType_Npc:
							    npcUnlock[npcData.ID - 1] = true;
							    ES3.Save<bool[]>("NpcUnlock",npcUnlock);
							    this.npc.CallBack();
							    break;
						    case RewardType.RewardType_SpaceEssence:
							    int spaceEssence = ES3.Load<int>("SpaceEssence") + stQuest.rewardcount;
							    ES3.Save<int>("SpaceEssence",spaceEssence);
							    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin,spaceEssence);
							    break;
						    case RewardType.RewardType_SoulEssence:
							    int soulEssence = ES3.Load<int>("SoulEssence") + stQuest.rewardcount;
							    ES3.Save<int>("SoulEssence",soulEssence);
							    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSoul,soulEssence);
							    break;
					    }
                    
					    talkingIndex[npcData.ID - 1]++;
					    ES3.Save<int[]>("NpcTalkingIndex",talkingIndex);
					    talkingState[npcData.ID - 1] = false;
					    ES3.Save<bool[]>("NpcTalkingState",talkingState);
					    Destroy(true);
					    Singleton<UINotify>.Get().SendNotification(UIEvent.PlayMissionCompleteFx);
				    });
				    Destroy(true);
				    return;
			    }
			    // A plain jump switches group. The quest flag then follows whether the new group's
			    // NPC row carries a quest id, and that flag also shows or hides the quest and
			    // reward panels.
			    talkingSubIndex = stTalkingBranchs[talkingSubIndex - 1][index + 1].jump;
			    InitBranch();
			    talkingState[npcData.ID - 1] = stTalkingBranchs[talkingSubIndex-1][0].quest != 0;
			    questroot.SetActive(talkingState[npcData.ID - 1]);
			    rewardroot.SetActive(talkingState[npcData.ID - 1]);
			    if (talkingState[npcData.ID - 1])
			    {
				    CheckQuest();
			    }
			    DOTween.Restart(talkingRefresh);
		    }
		    break;
		    case 2:
			    Destroy(true);
			    // Closes this panel before opening the extra view picked for this NPC.
			    Singleton<UIManager>.Get().CreateView((UI_Type_Enum) extraUIIndex);
			    break;
		    default:
			    break;
	    }
    }

    /// <summary>
    /// Redraws the current group: the NPC line types out over 0.5 s after a 0.25 s delay. Each
    /// choice gets an icon from TalkingStateSprits by its jump: 3 for -1, 1 for 666, 2 for 999 and
    /// 0 for a group jump. Text colours reset to the enough colour, and CheckQuest recolours the
    /// quest choice afterwards. The second choice shows only when the group has more than two rows.
    /// </summary>
    private void InitBranch()
    {
	    npccontent.text = "";
	    npccontent.DOText(stTalkingBranchs[talkingSubIndex - 1][0].content, 0.5f)
		    .SetDelay(0.25f)
		    .SetEase(Ease.Linear);
	    switch (stTalkingBranchs[talkingSubIndex - 1][1].jump)
	    {
		    case -1:
			    branchicon[0].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[3];
			    break;
		    case 666:
			    branchicon[0].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[1];
			    break;
		    case 999:
			    branchicon[0].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[2];
			    break;
		    default:
			    branchicon[0].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[0];
			    break;
	    }
	    branchcontent[0].text = stTalkingBranchs[talkingSubIndex - 1][1].content;
	    branchcontent[0].color = UIConstants.Color_UI_Loot_Enough;
	    if (stTalkingBranchs[talkingSubIndex - 1].Count > 2)
	    {
		    branch[1].SetActive(true);
		    switch (stTalkingBranchs[talkingSubIndex - 1][2].jump)
		    {
			    case -1:
				    branchicon[1].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[3];
				    break;
			    case 666:
				    branchicon[1].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[1];
				    break;
			    case 999:
				    branchicon[1].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[2];
				    break;
			    default:
				    branchicon[1].sprite = Singleton<UIManager>.Get().UIDefine.TalkingStateSprits[0];
				    break;
		    }
		    branchcontent[1].text = stTalkingBranchs[talkingSubIndex - 1][2].content;
		    branchcontent[1].color = UIConstants.Color_UI_Loot_Enough;
	    }
	    else
	    {
		    branch[1].SetActive(false);
	    }
    }

    /// <summary>
    /// Marks the quest complete unless some required count exceeds the owned count; for example,
    /// needing 3 with 2 owned fails. With no required items it stays complete. It then tints
    /// whichever choice leads to the turn-in, checking the first choice before the second.
    /// </summary>
    private void CheckQuest()
    {
	    questCompleted = true;
	    for (var i = 0; i < questLootId.Count; i++)
	    {
		    if (questLootCount[i] > LootManager.lootList[questLootId[i] - 1])
		    {
			    questCompleted = false;
			    break;
		    }
	    }
	    if (stTalkingBranchs[talkingSubIndex - 1][1].jump == 666)
	    {
		    branchcontent[0].color = questCompleted ? UIConstants.Color_UI_Loot_Enough : UIConstants.Color_UI_Loot_NotEnough;
	    }
	    else if (stTalkingBranchs[talkingSubIndex - 1][2].jump == 666)
	    {
		    branchcontent[1].color = questCompleted ? UIConstants.Color_UI_Loot_Enough : UIConstants.Color_UI_Loot_NotEnough;
	    }
    }
    
    /// <summary>
    /// Closes any card left open, then opens an item card for the pressed slot's required item. The
    /// card is parented under this view and placed at the pointer, converted into this view's local
    /// space and shifted by UI_Card_Offset.
    /// </summary>
    private void OnPressedDown(int index)
    {
	    OnPressedUp();
	    cardView = Singleton<UIManager>.Get().CreateView<CardView>(UI_Type_Enum.E_Card);
	    cardView.UpdateIcon(AnchorPresets.BottomLeft ,LootManager.GetLootData(questLootId[index]),false, null, false);
	    MyTools.AddChild_ClearAll(cardView.transform, transform);
	    RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition,
		    Singleton<UIManager>.Get().UICamera, out var anchorPos);
	    cardView.transform.localPosition = anchorPos- UIConstants.UI_Card_Offset;
    }
    
    private void OnPressedUp()
    {
	    if (cardView)
	    {
		    cardView.Destroy(true);
	    }

	    // Cleared so the next press or release does not act on a destroyed card.
	    cardView = null;
    }

    /// <summary>
    /// Saving the quest flag here keeps a jump into a quest group, so the next conversation resumes
    /// there.
    /// </summary>
    public override void OnClose()
    {
	    npcname.text = "";
	    npccontent.text = "";
	    ES3.Save<bool[]>("NpcTalkingState",talkingState);
    }

    /// <summary>
    /// Reverses OnInit: releases input, restores movement in the game scene and tells other views
    /// to show again.
    /// </summary>
    protected override void DestroyEvent(bool isPushInPool = true)
    {
	    base.DestroyEvent(isPushInPool);
	    InputManager.InputBlock = false;
	    if (Singleton<LoadingManager>.Get().curSceneName.Equals("scene_game"))
	    {
		    LevelManager.Instance.Player.Controller.FreeMovement = true;
	    }
	    Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }
}
