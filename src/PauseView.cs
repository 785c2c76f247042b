/*
 * Runs the in-game pause menu. Awake looks up the widgets by child path once and wires the
 * buttons, and OnInit fills the character, skill, weapon, artifact and loot displays from the
 * player and the static managers each time the view opens. Two pages, chosen by a 1-based
 * subViewIndex, are toggled by SwitchSubView, and the two weapon slots are toggled by
 * SwitchWeapon, which rewrites the stat texts for the chosen slot. Destroy plays the panel and
 * page tweens backwards and can defer DestroyEvent until the panel tween rewinds; OnReOpen removes
 * that deferral and calls OnInit again.
 */
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;


public class PauseView : BaseView
{
    /// <summary>
    /// Index 0 is the character page and index 1 the bag page, so each page sits at subViewIndex
    /// minus one; the weapon panel is also found under the bag page.
    /// </summary>
    private GameObject[] subViews = new GameObject[2];
    /// <summary>
    /// Highlight objects under the two tab buttons, in the same order as subViews; SwitchSubView
    /// hides the old one and shows the new one.
    /// </summary>
    private GameObject[] subViewSelects = new GameObject[2];
    /// <summary>
    /// Tweens on those highlights, replayed with DORestart whenever a page is opened.
    /// </summary>
    private DOTweenAnimation[] subViewSelectDotweens = new DOTweenAnimation[2];


    private Button characterbtn;
    private Image charactericon;
    private Text charactername;
    private Text characterinfo1;
    private Text characterinfo2;
    private Text movementspeed;
    private Image skill1icon;
    private Text skill1name;
    private Text skill1info;
    private Image skill2icon;
    private Text skill2name;
    private Text skill2info;


    private Button weaponbtn1;
    private Button weaponbtn2;

    /// <summary>
    /// Selection box that SwitchWeapon moves between the two weapon slot positions.
    /// </summary>
    private Transform weaponselect;

    /// <summary>
    /// Tween on the weapon name background, restarted on every actual weapon change.
    /// </summary>
    private DOTweenAnimation weaponnamebg;
    private Text weaponname;
    private Text damage;
    private Text firerate;
    private Text bulletspeed;
    private Text reloadtime;
    private Text ammo;
    private Text maxammo;
    private Text accuracy;
    private Text knockbackforce;
    private Text cri;
    private Text cridamage;


    private Button bagbtn;
    private Transform artifactlistgrid;
    private RectTransform artifactlistgridrect;
    private Transform lootlistgrid;
    private RectTransform lootlistgridrect;


    private Button sfxbtn;
    private Text sfxtrigger;
    private Button quitbtn;
    private Button resumebtn;



    /// <summary>
    /// 1-based page number (1 character, 2 bag). It starts at 1, so the character page counts as
    /// already open and a first SwitchSubView(1) changes nothing.
    /// </summary>
    private int subViewIndex = 1;
    /// <summary>
    /// Tween ids per page, in subViews order: the opened page's id is restarted, and both ids are
    /// played backwards in Destroy.
    /// </summary>
    private string[] doTweenId_subview = new string[] { "pause_character", "pause_bag" };
    private Image[] weaponicons = new Image[2];
    private DOTweenAnimation[] weaponiconDotweens = new DOTweenAnimation[2];
    /// <summary>
    /// Copies of weapon inventory slots 0 and 1, refreshed in OnInit; slot index 1 may be null when
    /// the second slot is empty.
    /// </summary>
    private InventoryWeapon[] weaponDatas = new InventoryWeapon[2];
    /// <summary>
    /// 1-based selected weapon slot. OnInit sets it to -1 before selecting, so the slot is always
    /// redrawn on open.
    /// </summary>
    private int weaponIndex = 1;
    /// <summary>
    /// Height of one icon row in both grids; heightSpacing is the gap between rows.
    /// </summary>
    float heightDelta = 100;
    float heightSpacing = 10;
    private RectTransform rect;
    /// <summary>
    /// Holds only loot icons, so DestroyEvent can remove them. Artifact icons are not added here.
    /// </summary>
    private List<IconView> iconViews = new List<IconView>();

    Character character;
    CharacterArtifact characterArtifact;
    CharacterData characterData;
    /// <summary>
    /// Number of artifacts that already have icons. The field keeps its value between opens, so
    /// OnInit only adds icons for artifacts gained since the last fill.
    /// </summary>
    private int artifactCount;

    /// <summary>
    /// Awake runs once per component instance, so these lookups and listeners are not repeated when
    /// OnReOpen shows the view again.
    /// </summary>
    private void Awake()
    {

        
        subViews[0] = this.GetChild("character", true);
        subViews[1] = this.GetChild("bag", true);

        #region 角色

        characterbtn = this.GetChildComponent<Button>("topleft/characterbtn", false);
        // Tab buttons pass the 1-based page number that SwitchSubView expects.
        characterbtn.onClick.AddListener(() => { this.SwitchSubView(1); });

        subViewSelects[0] = this.GetChild("select", characterbtn.gameObject, true);
        subViewSelectDotweens[0] = subViewSelects[0].GetComponent<DOTweenAnimation>();
        GameObject characterInfo = this.GetChild("characterinfo", subViews[0], true);
        charactericon = this.GetChildComponent<Image>("charactericon", characterInfo, true);
        charactername = this.GetChildComponent<Text>("charactername", characterInfo, true);
        characterinfo1 = this.GetChildComponent<Text>("characterinfo1", characterInfo, true);
        characterinfo2 = this.GetChildComponent<Text>("characterinfo2", characterInfo, true);
        movementspeed = this.GetChildComponent<Text>("movespeed", characterInfo, true);

        GameObject skill1 = this.GetChild("character/skill/skill1", false);
        skill1icon = this.GetChildComponent<Image>("skillbase/mask/skillicon", skill1, false);
        skill1name = this.GetChildComponent<Text>("name", skill1, true);
        skill1info = this.GetChildComponent<Text>("skillinfo", skill1, true);
        GameObject skill2 = this.GetChild("character/skill/skill2", false);
        skill2icon = this.GetChildComponent<Image>("skillbase/mask/skillicon", skill2, false);
        skill2name = this.GetChildComponent<Text>("name", skill2, true);
        skill2info = this.GetChildComponent<Text>("skillinfo", skill2, true);
        #endregion

        #region 武器

        // Weapon widgets live under the bag page (subViews[1]), not under the character page.
        GameObject weaponInfo = this.GetChild("weaponinfo", subViews[1], true);

        weaponbtn1 = this.GetChildComponent<Button>("base1", weaponInfo, true);
        // Weapon buttons pass 1-based slot numbers. Slot 2 is ignored by SwitchWeapon while that
        // slot is empty.
        weaponbtn1.onClick.AddListener(() => { this.SwitchWeapon(1); });
        weaponicons[0] = this.GetChildComponent<Image>("weapon1", weaponInfo, true);
        weaponiconDotweens[0] = weaponicons[0].GetComponent<DOTweenAnimation>();
        weaponbtn2 = this.GetChildComponent<Button>("base2", weaponInfo, true);
        weaponbtn2.onClick.AddListener(() => { this.SwitchWeapon(2); });
        weaponicons[1] = this.GetChildComponent<Image>("weapon2", weaponInfo, true);
        weaponiconDotweens[1] = weaponicons[1].GetComponent<DOTweenAnimation>();

        weaponselect = this.GetChild("selectbox", weaponInfo, true).transform;

        weaponnamebg = this.GetChildComponent<DOTweenAnimation>("weaponnamebg", weaponInfo, true);
        weaponname = this.GetChildComponent<Text>("weaponname", weaponInfo, true);
        // Value labels in the stats grid, rewritten by SwitchWeapon for the selected slot.
        damage = this.GetChildComponent<Text>("grid/damage/value", weaponInfo, false);
        firerate = this.GetChildComponent<Text>("grid/firerate/value", weaponInfo, false);
        bulletspeed = this.GetChildComponent<Text>("grid/bulletspeed/value", weaponInfo, false);
        reloadtime = this.GetChildComponent<Text>("grid/reloadtime/value", weaponInfo, false);
        ammo = this.GetChildComponent<Text>("grid/ammo/value", weaponInfo, false);
        maxammo = this.GetChildComponent<Text>("grid/maxammo/value", weaponInfo, false);
        accuracy = this.GetChildComponent<Text>("grid/accuracy/value", weaponInfo, false);
        knockbackforce = this.GetChildComponent<Text>("grid/knockbackforce/value", weaponInfo, false);
        cri = this.GetChildComponent<Text>("grid/cri/value", weaponInfo, false);
        cridamage = this.GetChildComponent<Text>("grid/cridamage/value", weaponInfo, false);

        #endregion

        #region 背包

        bagbtn = this.GetChildComponent<Button>("topleft/artifactbtn", false);
        bagbtn.onClick.AddListener(() => { this.SwitchSubView(2); });

        subViewSelects[1] = this.GetChild("select", bagbtn.gameObject, true);
        subViewSelectDotweens[1] = subViewSelects[1].GetComponent<DOTweenAnimation>();

        // Artifact and loot icons are parented to these grids. Their RectTransforms are resized in
        // OnInit to fit the icon count.
        artifactlistgrid = this.GetChild("bag/bagbase/artifact/scrollview/viewport/artifactgrid", false).transform;
        artifactlistgridrect = artifactlistgrid.GetComponent<RectTransform>();

        lootlistgrid = this.GetChild("bag/bagbase/loot/scrollview/viewport/lootgrid", false).transform;
        lootlistgridrect = lootlistgrid.GetComponent<RectTransform>();

        #endregion
        // The view's own RectTransform, passed to every IconView.UpdateIcon call.
        rect = GetComponent<RectTransform>();

        #region 通用
        sfxbtn = this.GetChildComponent<Button>("topright/sfxbtn", false);
        sfxbtn.onClick.AddListener(() => { this.SwitchSfx(); });
        sfxtrigger = this.GetChildComponent<Text>("trigger", sfxbtn.gameObject, true);

        quitbtn = this.GetChildComponent<Button>("bottomright/exitbtn", false);
        quitbtn.onClick.AddListener(() => { this.Quit(); });
        resumebtn = this.GetChildComponent<Button>("bottomright/restorebtn", false);
        resumebtn.onClick.AddListener(() => { this.Resume(); });
        #endregion

        // Panel tween id used by OnReOpen (Restart) and Destroy (PlayBackwards).
        doTweenId = "pause";
    }

    /// <summary>
    /// Refreshes every displayed value from the current player. It runs on open and again from
    /// OnReOpen, so the artifact grid only appends new icons, while loot icons are rebuilt because
    /// DestroyEvent removes them.
    /// </summary>
    protected override void OnInit()
    {
        // This still plays the click sound, because SwitchSubView plays it before its early
        // return.
        SwitchSubView(1);//始终以角色页作为初始
        
        character = LevelManager.Instance.Player;
        characterArtifact = character.CharacterArtifact;
    
        // The cast throws InvalidCastException if the player's Data is not a CharacterData.
        characterData = ((CharacterData)character.Data);

        charactericon.sprite = characterData.Icon;
        charactername.text = characterData.Name;
        characterinfo1.text = characterData.ShortDescription;
        characterinfo2.text = characterData.Description;

        // Skill panels show the skills whose ids SkillManager holds as currently equipped.
        SkillData skill1Data = SkillManager.GetSkillListData(SkillManager.CurSkill1Id);
        skill1icon.sprite = skill1Data.Icon;
        skill1name.text = skill1Data.ItemName;
        skill1info.text = skill1Data.Description;

        SkillData skill2Data = SkillManager.GetSkillListData(SkillManager.CurSkill2Id);
        skill2icon.sprite = skill2Data.Icon;
        skill2name.text = skill2Data.ItemName;
        skill2info.text = skill2Data.Description;


        // Slots are read by fixed index, so the weapon inventory needs at least two content
        // entries. An empty slot casts to null.
        weaponDatas[0] = (InventoryWeapon)character.CharacterInventory.WeaponInventory.Content[0];
        weaponDatas[1] = (InventoryWeapon)character.CharacterInventory.WeaponInventory.Content[1];
        // -1 matches neither slot, so SwitchWeapon(1) gets past its weaponIndex == index check and
        // redraws slot 1 even if it was selected on the last open.
        weaponIndex = -1;
        SwitchWeapon(1);

        // SwitchWeapon only sets the icon of the slot it selects, so the second slot's icon is
        // filled here. When that slot is empty, nothing is changed for it.
        if (weaponDatas[1] != null)
        {
            weaponicons[1].gameObject.SetActive(true);
            weaponicons[1].sprite = weaponDatas[1].Icon;
            weaponicons[1].SetNativeSize();
        }

        // The bonus is looked up by the type of the weapon the inventory has equipped
        // (CharacterInventory.weaponIndex), not by the slot shown in the weapon panel. For a bonus
        // of 0.15 the text is TempWalkSpeed rounded to 2 places followed by "(+15%)". A zero bonus
        // shows OriginalWalkSpeed instead.
        movementspeed.text = characterArtifact.MovementSpeedList[(int)weaponDatas[character.CharacterInventory.weaponIndex].weaponType] != 0 ? MyTools.Round(character.CharacterMovement.TempWalkSpeed, 2) + "(+" + characterArtifact.MovementSpeedList[(int)weaponDatas[character.CharacterInventory.weaponIndex].weaponType] * 100 + "%)" : character.CharacterMovement.OriginalWalkSpeed.ToString();


        // When the artifact count matches artifactCount, the grid and its size are left as they
        // were. Otherwise icons are made starting at the first index without one.
        if (ArtifactManager.Get().Content.Count > 0 && artifactCount != ArtifactManager.Get().Content.Count)
        {
            for (int index = artifactCount; index < ArtifactManager.Get().Content.Count; index++)
            {
                IconView iconView = Singleton<UIManager>.Get().CreateView<IconView>(UI_Type_Enum.E_Icon);
                iconView.transform.SetParent(artifactlistgrid, false);
                // These icons are not put in iconViews, so DestroyEvent leaves them in the grid
                // for the next open.
                iconView.UpdateIcon(ArtifactManager.Get().Content[index], rect);
                iconView.transform.localScale = Vector3.one;
            }
            artifactCount = ArtifactManager.Get().Content.Count;
            // Seven icons per row: rows = (n - 1) / 7 + 1, and height = rows * 100 plus 10 per gap
            // between rows. For 15 artifacts, 14 / 7 = 2, so there are 3 rows and a height of 300
            // + 20 = 320, at a fixed width of 780.
            artifactlistgridrect.sizeDelta = new Vector2(780, heightDelta * ((artifactCount - 1) / 7 + 1) + heightSpacing * ((artifactCount - 1) / 7));

        }

        // Loot数组表：装备列表，索引表示装备ID，值表示装备件数
        int count = 0;
        // Zero-count entries are skipped, so count ends up as the number of icons made, not the
        // list length.
        for (int i = 0; i < LootManager.lootList.Count; i++)
        {
            if (LootManager.lootList[i] != 0)
            {
                IconView iconView = Singleton<UIManager>.Get().CreateView<IconView>(UI_Type_Enum.E_Icon);
                iconView.transform.SetParent(lootlistgrid, false);
                iconView.UpdateIcon(LootManager.LootDataList[i], LootManager.lootList[i], rect);
                iconView.transform.localScale = Vector3.one;
                // Tracked so that DestroyEvent can destroy them; without this, each reopen would
                // add a duplicate set to the grid.
                iconViews.Add(iconView);
                count++;
            }
        }
        // Same seven-per-row sizing as the artifact grid. With no loot, count - 1 is -1 and C#
        // integer division truncates toward zero, so -1 / 7 is 0, giving one row of height 100.
        lootlistgridrect.sizeDelta = new Vector2(780, heightDelta * ((count - 1) / 7 + 1) + heightSpacing * ((count - 1) / 7));

        // Label and colour follow SoundManager's MusicOn setting, the same way SwitchSfx redraws
        // them.
        sfxtrigger.text = MMPersistentSingleton<SoundManager>.Instance.Settings.MusicOn ? "ON" : "OFF";
        sfxtrigger.color = MMPersistentSingleton<SoundManager>.Instance.Settings.MusicOn ? UIConstants.Color_UI_Text_ON : UIConstants.Color_UI_Text_OFF;

    }

    /// <summary>
    /// Clears isDestroy so that a later Destroy is not skipped. It also removes the rewind
    /// listeners Destroy added, so the deferred DestroyEvent does not fire when the restarted tween
    /// rewinds again.
    /// </summary>
    public override void OnReOpen()
    {
        isDestroy = false;
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null)
        {
            doTween.onRewind.RemoveAllListeners();
        }

        DOTween.Restart(doTweenId);
        // Only the character page tween is restarted, because OnInit returns to that page.
        DOTween.Restart(doTweenId_subview[0]);

        OnInit();
    }

    /// <summary>
    /// isDestroy turns repeat calls into no-ops until OnReOpen clears it. When the panel tween has
    /// a rewind event, DestroyEvent waits until the backwards play reaches the start; otherwise it
    /// runs at once. The listener is attached before PlayBackwards starts.
    /// </summary>
    public override void Destroy(bool isPushInPool = true)
    {
        if (isDestroy) return;
        isDestroy = true;

        OnClose();

        if (doTween && doTween.hasOnRewind && doTween.onRewind != null)
        {
            doTween.onRewind.AddListener(() => { DestroyEvent(isPushInPool); });
        }
        else
        {
            DestroyEvent(isPushInPool);
        }

        DOTween.PlayBackwards(doTweenId);//面板dotween动画

        // Both page tweens are played backwards whichever page is open.
        DOTween.PlayBackwards(doTweenId_subview[0]);//分页dotween动画
        DOTween.PlayBackwards(doTweenId_subview[1]);
    }

    /// <summary>
    /// After the base teardown, destroys the loot icons made by OnInit and empties the list so the
    /// next OnInit starts with an empty loot grid.
    /// </summary>
    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        if (iconViews.Count > 0)
        {
            for (int i = 0; i < iconViews.Count; i++)
            {
                iconViews[i].Destroy();
            }
            iconViews.Clear();
        }
    }

    /// <summary>
    /// index is 1-based and must be 1 or 2. The old page and its highlight are hidden first, then
    /// the new page's tween is restarted before that page is activated and its highlight tween
    /// replayed.
    /// </summary>
    private void SwitchSubView(int index)
    {

        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        if (subViewIndex == index) return;

        //Close
        subViews[subViewIndex - 1].SetActive(false);
        subViewSelects[subViewIndex - 1].SetActive(false);
        subViewIndex = index;

        //Open
        DOTween.Restart(doTweenId_subview[subViewIndex - 1]);
        subViews[subViewIndex - 1].SetActive(true);
        subViewSelects[subViewIndex - 1].SetActive(true);
        subViewSelectDotweens[subViewIndex - 1].DORestart();
    }

    /// <summary>
    /// index is the 1-based slot. Picking the empty slot 2 or the slot already selected only plays
    /// the click. Any other choice redraws the icon, selection box, name and all stat texts for
    /// that slot.
    /// </summary>
    private void SwitchWeapon(int index)
    {

        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        if (index == 2 && weaponDatas[index - 1] == null)
        {
            return;
        }

        if (weaponIndex == index) return;
        weaponnamebg.DORestart();

        weaponIndex = index;
        weaponicons[weaponIndex - 1].sprite = weaponDatas[weaponIndex - 1].Icon;
        weaponicons[weaponIndex - 1].SetNativeSize();
        weaponiconDotweens[weaponIndex - 1].DORestart();

        // The box stays at x -650 and moves to y 120 for slot 1 or y -210 for slot 2.
        weaponselect.localPosition = new Vector2(-650, weaponIndex == 1 ? 120 : -210);

        weaponname.text = weaponDatas[weaponIndex - 1].ItemName;

        // Each stat reads the artifact bonus list at the weapon's weaponType index. A nonzero
        // bonus is shown times 100 as a percent: for Damage 10 and a bonus of 0.25 the text is
        // "10(+25%)". A zero bonus shows the base value alone.
        damage.text = characterArtifact.DamageList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].Damage.ToString() + "(+" + characterArtifact.DamageList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : weaponDatas[weaponIndex - 1].Damage.ToString();//伤害
        // Fire rate and reload time are shown in seconds, with the bonus percent preceded by a
        // minus sign instead of a plus.
        firerate.text = characterArtifact.AttackSpeedList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].FireRate.ToString() + "秒" + "(-" + character.CharacterArtifact.AttackSpeedList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : (weaponDatas[weaponIndex - 1].FireRate.ToString() + "秒");//攻速
        bulletspeed.text = characterArtifact.BulletSpeedList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].BulletSpeed.ToString() + "(+" + character.CharacterArtifact.BulletSpeedList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : weaponDatas[weaponIndex - 1].BulletSpeed.ToString();//弹道速度
        reloadtime.text = characterArtifact.ReloadTimeList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].ReloadTime.ToString() + "秒" + "(-" + character.CharacterArtifact.ReloadTimeList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : (weaponDatas[weaponIndex - 1].ReloadTime.ToString() + "秒");//装弹时间
        ammo.text = characterArtifact.MagazineSizeList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].Ammo.ToString() + "发(+" + character.CharacterArtifact.MagazineSizeList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : (weaponDatas[weaponIndex - 1].Ammo.ToString() + "发");//当前弹药
        // Max ammo has no bonus lookup and always shows the plain value with its unit.
        maxammo.text = weaponDatas[weaponIndex - 1].MaxAmmo + "发";
        accuracy.text = characterArtifact.SpreadList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].Accuracy.ToString() + "(+" + character.CharacterArtifact.SpreadList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : weaponDatas[weaponIndex - 1].Accuracy.ToString();
        // The knockback bonus is added as it is, with no multiplication by 100 and no percent
        // sign.
        knockbackforce.text = characterArtifact.KnockbackForceList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].KnockBackForce.ToString() + "(+" + character.CharacterArtifact.KnockbackForceList[(int)weaponDatas[weaponIndex - 1].weaponType] + ")") : weaponDatas[weaponIndex - 1].KnockBackForce.ToString();
        cri.text = characterArtifact.CriticalRateList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? (weaponDatas[weaponIndex - 1].CriticalRate.ToString() + "%(+" + characterArtifact.CriticalRateList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)") : weaponDatas[weaponIndex - 1].CriticalRate + "%";
        // The critical damage base is the fixed text 200%; only the bonus part comes from data.
        cridamage.text = characterArtifact.CriticalDamageRateList[(int)weaponDatas[weaponIndex - 1].weaponType] != 0 ? "200%" + "(+" + characterArtifact.CriticalDamageRateList[(int)weaponDatas[weaponIndex - 1].weaponType] * 100 + "%)" : "200%";


    }

    private void SwitchSfx()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // The label is read back from MusicOn after the toggle, so it shows the resulting state.
        MMPersistentSingleton<SoundManager>.Instance.SwitchMusicAndSfx();
        sfxtrigger.text = MMPersistentSingleton<SoundManager>.Instance.Settings.MusicOn ? "ON" : "OFF";
        sfxtrigger.color = MMPersistentSingleton<SoundManager>.Instance.Settings.MusicOn ? UIConstants.Color_UI_Text_ON : UIConstants.Color_UI_Text_OFF;
    }

    private void Resume()
    {

        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // Destroy only starts the closing animation, and teardown may finish later, so the UnPause
        // event and the ShowView notification are sent straight away.
        Destroy();
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);

        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }

    private void Quit()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // Nothing happens until the confirmation view's callback runs.
        Singleton<UIManager>.Get().CreateView<SubView>(UI_Type_Enum.E_SubView).UpdateUI("休息一下", "返回主页，将会保存您现在状态和关卡进度，下次进入可选择继续当前冒险进程。", true, () =>
        {
            // Passes false for isPushInPool, then unpauses before triggering the save event named
            // "Save", sends CloseView, and loads scene_logo, creating the logo view in the load
            // callback.
            Destroy(false);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);

            MMSaveGameEvent.Trigger("Save");

            Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
            Singleton<LoadingManager>.Get().LoadLoadingScene("scene_logo", () =>
            {
                Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Logo);
            });


        });
    }
}
