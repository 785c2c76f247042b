/*
 * Runs the wiki screen, where five tab buttons each show a list of WikiItemView cells for weapons,
 * artifacts, skills, enemies or loot, and a card shows the picked entry. OnInit blocks player
 * input, opens the first tab and builds the cells on the first open only; later opens just refresh
 * unlock state. SelectItem moves the highlight and fills the card, or shows a lock mark for a
 * locked entry. DestroyEvent gives input and movement back.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class WikiView : BaseView
{
    /// <summary>
    /// Fixed at five entries; Awake fills one slot per child of main/btns and main/list, so more
    /// than five children would overflow these arrays.
    /// </summary>
    private Button[] titlebtns = new Button[5];
    private Transform[] grids = new Transform[5];
    private Button cancelbtn;

    private Transform contents;

    /// <summary>
    /// The open tab; -1 means none yet, so the first Select raises a button without lowering any.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Set on the first OnInit so the cells are built once and reused on later opens.
    /// </summary>
    private bool init = false;
    private List<WikiItemView> weaponWikiItemViews = new List<WikiItemView>();
    private List<WikiItemView> artifactWikiItemViews = new List<WikiItemView>();
    private List<WikiItemView> skillWikiItemViews = new List<WikiItemView>();
    private List<WikiItemView> enemyWikiItemViews = new List<WikiItemView>();
    private List<WikiItemView> lootWikiItemViews = new List<WikiItemView>();

    private GameObject mark;
    private GameObject card;
    private Image cardicon;
    private Text cardname;
    private Text carddescription;
    private Transform cardstars;

    /// <summary>
    /// The highlighted cell, or null before any pick.
    /// </summary>
    private WikiItemView selectedWikiItemView;

    /// <summary>
    /// DOTween id restarted whenever an unlocked entry is shown on the card.
    /// </summary>
    private string refreshwiki = "refreshwiki";

    private void Awake()
    {
        cancelbtn = GetChildComponent<Button>("main/backbtn");
        cancelbtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        Transform btns = GetChild("main/btns").transform;

        for (int i = 0; i < btns.childCount; i++)
        {
            titlebtns[i] = btns.GetChild(i).GetComponent<Button>();
            // Copies i so each handler captures its own tab index; the for variable is shared by
            // all iterations, so capturing it directly would pass the final value to every button.
            var temp = i;
            titlebtns[i].onClick.AddListener(() =>
            {
                Select(temp);
            });
        }

        mark = GetChild("main/info/mark");
        card = GetChild("main/info/card");
        cardicon = GetChildComponent<Image>("icon", card);
        cardname = GetChildComponent<Text>("name", card);
        carddescription = GetChildComponent<Text>("info", card);
        cardstars = GetChild("stars", card).transform;

        contents = GetChild("main/list").transform;
        for (int i = 0; i < contents.childCount; i++)
        {
            // Each list's cells go under its viewport/grid child, in the same order as the tab
            // buttons.
            grids[i] = contents.GetChild(i).Find("viewport/grid");
        }

        doTweenId = "wiki";
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(WikiViewAction));
    }
    protected override void OnInit()
    {
        base.OnInit();
        // Input is blocked and the player stopped while the wiki is open; DestroyEvent undoes
        // both.
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        ColonyManager.Instance.Player.Controller.FreeMovement = false;

        // Opens the first tab; does nothing if that tab is already open from an earlier visit.
        Select(0);

        if (!init)
        {
            init = true;

            // Wiki unlock lists hold 1-based ids, hence Contains(i + 1) for the 0-based index i:
            // weapon 0 is unlocked when the list holds 1.
            for (int i = 0; i < WeaponManager.WeaponDataList.Count; i++)
            {
                var view = UIManager.Get().CreateView<WikiItemView>(UI_Type_Enum.E_WikiItem);
                view.UpdateIcon(WikiType.WikiType_Weapon, i, WeaponManager.WeaponDataList[i].Icon, WeaponManager.weaponWikiList.Contains(i + 1));
                view.transform.SetParent(grids[0], false);

                weaponWikiItemViews.Add(view);
            }
            for (int i = 0; i < ArtifactObserver.ArtifactsList.Count; i++)
            {
                var view = UIManager.Get().CreateView<WikiItemView>(UI_Type_Enum.E_WikiItem);
                view.UpdateIcon(WikiType.WikiType_Artifact, i, ArtifactObserver.ArtifactsList[i].data.Icon, ArtifactObserver.artifactWikiList.Contains(i + 1));
                // An artifact not yet unlocked in ArtifactObserver gets a hidden cell that still
                // takes its place in the list, so indices stay aligned.
                view.gameObject.SetActive(ArtifactObserver.ArtifactsList[i].UnlockedStatus);
                view.transform.SetParent(grids[1], false);

                artifactWikiItemViews.Add(view);
            }
            for (int i = 0; i < SkillManager.SkillDataList.Count; i++)
            {
                var view = UIManager.Get().CreateView<WikiItemView>(UI_Type_Enum.E_WikiItem);
                view.UpdateIcon(WikiType.WikiType_Skill, i, SkillManager.SkillDataList[i].Icon, SkillManager.skillWikiList.Contains(i + 1));
                view.transform.SetParent(grids[2], false);

                skillWikiItemViews.Add(view);
            }
            for (int i = 0; i < EnemyManager.EnemyDataList.Count; i++)
            {
                var view = UIManager.Get().CreateView<WikiItemView>(UI_Type_Enum.E_WikiItem);
                view.UpdateIcon(WikiType.WikiType_Enemy, i, EnemyManager.EnemyDataList[i].Icon, EnemyManager.enemyWikiList.Contains(i + 1));
                view.transform.SetParent(grids[3], false);

                enemyWikiItemViews.Add(view);
            }
            for (int i = 0; i < LootManager.LootDataList.Count; i++)
            {
                var view = UIManager.Get().CreateView<WikiItemView>(UI_Type_Enum.E_WikiItem);
                view.UpdateIcon(WikiType.WikiType_Loot, i, LootManager.LootDataList[i].Icon, LootManager.lootWikiList.Contains(i + 1));
                view.transform.SetParent(grids[4], false);

                lootWikiItemViews.Add(view);
            }
        }
        else
        {
            // Later opens only turn cells on: each 1-based id in a weapon or artifact wiki list
            // marks cell id - 1 unlocked, so id 3 updates cell 2. No cell is set back to locked,
            // and skill, enemy and loot cells keep their first state.
            for (int i = 0; i < WeaponManager.weaponWikiList.Count; i++)
            {
                weaponWikiItemViews[WeaponManager.weaponWikiList[i] - 1].UpdateIcon(WikiType.WikiType_Weapon, WeaponManager.weaponWikiList[i] - 1, WeaponManager.WeaponDataList[WeaponManager.weaponWikiList[i] - 1].Icon, true);
            }
            for (int i = 0; i < ArtifactObserver.artifactWikiList.Count; i++)
            {
                artifactWikiItemViews[ArtifactObserver.artifactWikiList[i] - 1].UpdateIcon(WikiType.WikiType_Artifact, ArtifactObserver.artifactWikiList[i] - 1, ArtifactObserver.ArtifactsList[ArtifactObserver.artifactWikiList[i] - 1].data.Icon, true);
            }
            // Visibility follows UnlockedStatus for every artifact cell, matched by position in
            // ArtifactsList.
            for (int i = 0; i < artifactWikiItemViews.Count; i++)
            {
                artifactWikiItemViews[i].gameObject.SetActive(ArtifactObserver.ArtifactsList[i].UnlockedStatus);
            }
        }
    }

    /// <summary>
    /// Switches tabs: the old button drops 20 units and its list hides, while the new one rises 20
    /// and its list shows. The early return on the same index keeps a button from being raised
    /// twice.
    /// </summary>
    private void Select(int index)
    {
        if (this.index == index) return;
        if (this.index != -1)
        {
            titlebtns[this.index].transform.localPosition -= Vector3.up * 20;
            contents.GetChild(this.index).gameObject.SetActive(false);
        }
        this.index = index;
        titlebtns[this.index].transform.localPosition += Vector3.up * 20;
        contents.GetChild(this.index).gameObject.SetActive(true);
    }

    /// <summary>
    /// Picking the highlighted cell again does nothing. Otherwise the old cell loses its highlight,
    /// the new one gains it, and the card is filled from the list that matches wikiType, with index
    /// as the 0-based position.
    /// </summary>
    public void SelectItem(WikiItemView wikiItemView, WikiType wikiType, int index, bool unlock)
    {
        if (selectedWikiItemView != wikiItemView)
        {
            // Unity's bool check, which is false before the first pick and also for a destroyed
            // view.
            if (selectedWikiItemView)
            {
                selectedWikiItemView.UpdateSelect(false);
            }
            selectedWikiItemView = wikiItemView;
            selectedWikiItemView.UpdateSelect(true);

            switch (wikiType)
            {
                case WikiType.WikiType_Weapon:
                    cardicon.sprite = WeaponManager.WeaponDataList[index].Icon;
                    cardname.text = WeaponManager.WeaponDataList[index].ItemName;
                    carddescription.text = WeaponManager.WeaponDataList[index].Description;
                    for (int i = 0; i < cardstars.childCount; i++)
                    {
                        // Shows the first Quality stars: Quality 3 with five star children lights
                        // stars 0 to 2.
                        cardstars.GetChild(i).gameObject.SetActive(i < WeaponManager.WeaponDataList[index].Quality);
                    }
                    break;
                case WikiType.WikiType_Artifact:
                    // Artifacts read Star and ShortDescription from their data instead of Quality
                    // and Description.
                    cardicon.sprite = ArtifactObserver.ArtifactsList[index].data.Icon;
                    cardname.text = ArtifactObserver.ArtifactsList[index].data.ItemName;
                    carddescription.text = ArtifactObserver.ArtifactsList[index].data.ShortDescription;
                    for (int i = 0; i < cardstars.childCount; i++)
                    {
                        cardstars.GetChild(i).gameObject.SetActive(i < ArtifactObserver.ArtifactsList[index].data.Star);
                    }
                    break;
                case WikiType.WikiType_Skill:
                    cardicon.sprite = SkillManager.SkillDataList[index].Icon;
                    cardname.text = SkillManager.SkillDataList[index].ItemName;
                    carddescription.text = SkillManager.SkillDataList[index].Description;
                    for (int i = 0; i < cardstars.childCount; i++)
                    {
                        cardstars.GetChild(i).gameObject.SetActive(i < SkillManager.SkillDataList[index].Quality);
                    }
                    break;
                case WikiType.WikiType_Enemy:
                    cardicon.sprite = EnemyManager.EnemyDataList[index].Icon;
                    // Enemies use Name rather than ItemName.
                    cardname.text = EnemyManager.EnemyDataList[index].Name;
                    carddescription.text = EnemyManager.EnemyDataList[index].Description;
                    for (int i = 0; i < cardstars.childCount; i++)
                    {
                        cardstars.GetChild(i).gameObject.SetActive(i < EnemyManager.EnemyDataList[index].Quality);
                    }
                    break;
                case WikiType.WikiType_Loot:
                    cardicon.sprite = LootManager.LootDataList[index].Icon;
                    cardname.text = LootManager.LootDataList[index].ItemName;
                    carddescription.text = LootManager.LootDataList[index].Description;
                    for (int i = 0; i < cardstars.childCount; i++)
                    {
                        cardstars.GetChild(i).gameObject.SetActive(i < LootManager.LootDataList[index].Quality);
                    }
                    break;
            }

            // The card is filled even for a locked entry but stays hidden, with the mark shown
            // instead; the refreshwiki tweens restart only for unlocked entries.
            cardicon.enabled = true;
            cardicon.SetNativeSize();
            cardicon.color = unlock ? UIConstants.Color_UI_Wiki_Unlock : UIConstants.Color_UI_Wiki_Lock;
            card.SetActive(unlock);
            mark.SetActive(!unlock);

            if (unlock)
            {
                DOTween.Restart(refreshwiki);
            }
        }
    }

    /// <summary>
    /// Base teardown runs first, then input and free movement come back and ShowView is sent.
    /// </summary>
    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        ColonyManager.Instance.Player.Controller.FreeMovement = true;
        UINotify.Get().SendNotification(UIEvent.ShowView);
    }
}
