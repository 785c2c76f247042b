/*
 * Shows one character's details and lets the player watch an ad to use it temporarily, unlock it,
 * upgrade it or select it, keeping currency and progress under ES3 save keys. Awake caches widgets
 * by hierarchy path and wires the buttons. OnInit, which runs on create and on reopen, blocks
 * player input and movement and reloads the SpaceEssence balance and the temporary character id;
 * UpdateCharacterInfo must follow it to load the chosen character's level and unlock state.
 * Character ids are 1-based, so per-character arrays are read at index-1. Unlock and Upgrade spend
 * from the cached balance, save it and broadcast UpdateCoin; when funds are short they open the
 * free SpaceEssence view instead.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterView : BaseView
{
    private Image icon;
    private Image head;
    private Text charactername;
    private Text info1;
    private Text level;
    private Transform hp;
    private List<HpView> hpViews;
    private List<ArmorView> armorViews;
    private Button cancelbtn;
    private Image weapon1icon;
    private Image weapon2icon;
    private Image skill1icon;
    private Text skill1name;
    private Text skill1info;
    private Image skill2icon;
    private Text skill2name;
    private Text skill2info;
    private Button adbtn;
    private Button unlockbtn;
    private Text unlockprice;
    private Button upgradebtn;
    private Text upgradeprice;
    private Button selectbtn;

    private CharacterData characterData;
    /// <summary>
    /// The current character's ID, set by UpdateCharacterInfo and used, minus one, for every
    /// per-character array lookup.
    /// </summary>
    private int index;
    /// <summary>
    /// Saved id of the temporarily used character; Select clears it to 0, and so does Unlock when
    /// it unlocks that same character.
    /// </summary>
    private int tempIndex;
    /// <summary>
    /// Level from 0 to 5: Upgrade stops at 5, and Upgrade_Price is read at lv only while lv is
    /// below 5 there.
    /// </summary>
    private int lv;
    private bool unlock;
    /// <summary>
    /// Cached copy of the saved balance; every spend writes it back under "SpaceEssence".
    /// </summary>
    private int spaceEssence;

    private void Awake()
    {
        // center and bottomright are direct children, while head and the skill icons are found by
        // path without the direct-child flag.
        var center = GetChild("center", true);
        icon = GetChildComponent<Image>("icon", center, true);
        head = GetChildComponent<Image>("headbase/headmask/head", center);
        charactername = GetChildComponent<Text>("name", center, true);
        info1 = GetChildComponent<Text>("info1", center, true);
        level = GetChildComponent<Text>("level", center, true);
        hp = GetChild("hp", center, true).transform;
        hpViews = new List<HpView>();
        armorViews = new List<ArmorView>();
        cancelbtn = GetChildComponent<Button>("cancelbtn", center, true);
        // Cancel closes through BaseView.Destroy with pooling on.
        cancelbtn.onClick.AddListener(() => { Destroy(); });

        weapon1icon = GetChildComponent<Image>("weapon1icon", center, true);
        weapon2icon = GetChildComponent<Image>("weapon2icon", center, true);
        var skill1 = GetChild("center/skill/skill1", false);
        skill1icon = GetChildComponent<Image>("skillbase/mask/skillicon", skill1);
        skill1name = GetChildComponent<Text>("name", skill1, true);
        skill1info = GetChildComponent<Text>("skillinfo", skill1, true);

        var skill2 = GetChild("center/skill/skill2", false);
        skill2icon = GetChildComponent<Image>("skillbase/mask/skillicon", skill2);
        skill2name = GetChildComponent<Text>("name", skill2, true);
        skill2info = GetChildComponent<Text>("skillinfo", skill2, true);

        var bottomright = GetChild("bottomright", true);
        adbtn = GetChildComponent<Button>("adbtn", bottomright, true);
        adbtn.onClick.AddListener(() => { Ad(); });
        unlockbtn = GetChildComponent<Button>("unlockbtn", bottomright, true);
        unlockbtn.onClick.AddListener(() => { Unlock(); });
        unlockprice = GetChildComponent<Text>("value", unlockbtn.gameObject, true);
        upgradebtn = GetChildComponent<Button>("upgradebtn", bottomright, true);
        upgradebtn.onClick.AddListener(() => { Upgrade(); });
        upgradeprice = GetChildComponent<Text>("value", upgradebtn.gameObject, true);
        selectbtn = GetChildComponent<Button>("selectbtn", bottomright, true);
        selectbtn.onClick.AddListener(() => { Select(); });

        // BaseView restarts and reverses the tweens tagged "character".
        doTweenId = "character";
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        // Registers under the CharacterViewAction type name; this runs from OnCreateView before
        // OnInit.
        RegisterAction(typeof(CharacterViewAction).Name);
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Stops the player while the panel is open; DestroyEvent restores input and free movement.
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        ColonyManager.Instance.Player.Controller.FreeMovement = false;


        spaceEssence = ES3.Load<int>("SpaceEssence");
        tempIndex = ES3.Load<int>("TemporaryCharacterId");
    }

    public void UpdateCharacterInfo(CharacterData data)
    {
        characterData = data;
        index = data.ID;
        // ID 1 reads element 0 of each key array.
        lv = ES3.Load<int>(Datas.CharacterLv[index - 1]);
        unlock = ES3.Load<bool>(Datas.CharacterUnlock[index - 1]);

        // The ad button appears only for a locked character that is not already the temporary one.
        adbtn.gameObject.SetActive(!unlock && tempIndex != index);
        selectbtn.gameObject.SetActive(unlock);
        unlockbtn.gameObject.SetActive(!unlock);

        icon.sprite = characterData.Icon;
        icon.SetNativeSize();
        head.sprite = characterData.UIIcon;
        head.SetNativeSize();
        charactername.text = characterData.Name;
        info1.text = characterData.ShortDescription;
        level.text = "等级 " + lv;

        // Old heart and armor views are destroyed before new ones are built, so repeated calls do
        // not stack them.
        for (int i = 0; i < hpViews.Count; i++)
        {
            hpViews[i].Destroy();
        }
        hpViews.Clear();
        for (int i = 0; i < armorViews.Count; i++)
        {
            armorViews[i].Destroy();
        }
        armorViews.Clear();

        // One heart per two Hp, rounded up: Hp 5 gives 3 hearts, Hp 4 gives 2.
        for (int i = 0; i < Mathf.CeilToInt(characterData.Hp / 2f); i++)
        {
            var view = Singleton<UIManager>.Get().CreateView<HpView>(UI_Type_Enum.E_Hp);
            view.transform.SetParent(hp, false);
            view.transform.localScale = Vector3.one;
            hpViews.Add(view);
        }
        for (int i = 0; i < characterData.Armor; i++)
        {
            var view = Singleton<UIManager>.Get().CreateView<ArmorView>(UI_Type_Enum.E_Armor);
            // SetParent with false keeps local layout values; scale is then forced to 1.
            view.transform.SetParent(hp, false);
            view.transform.localScale = Vector3.one;
            armorViews.Add(view);
        }

        // WeaponIcons needs at least two entries.
        weapon1icon.sprite = characterData.WeaponIcons[0];
        weapon1icon.SetNativeSize();
        weapon2icon.sprite = characterData.WeaponIcons[1];
        weapon2icon.SetNativeSize();

        SkillData skillData;

        skillData = SkillManager.GetSkillListData(characterData.Skill1ID);
        skill1icon.sprite = skillData.Icon;
        skill1name.text = skillData.ItemName;
        skill1info.text = skillData.Description;

        skillData = SkillManager.GetSkillListData(characterData.Skill2ID);
        skill2icon.sprite = skillData.Icon;
        skill2name.text = skillData.ItemName;
        skill2info.text = skillData.Description;

        unlockprice.text = GameConstants.Unlock_Price[index - 1].ToString();
        unlockprice.color = spaceEssence >= GameConstants.Unlock_Price[index - 1] ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        // At level 5 no price is read, and the upgrade price text keeps its previous content.
        if (lv < 5)
        {
            upgradeprice.text = GameConstants.Upgrade_Price[lv].ToString();
            upgradeprice.color = spaceEssence >= GameConstants.Upgrade_Price[lv] ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        }
    }

    /// <summary>
    /// Hides the ad and select buttons and shows unlock only while the character is locked; the
    /// upgrade widgets are untouched.
    /// </summary>
    public void UpdateCharacterUI()
    {
        adbtn.gameObject.SetActive(false);
        selectbtn.gameObject.SetActive(false);
        unlockbtn.gameObject.SetActive(!unlock);
    }

    /// <summary>
    /// Per-character base entry, read at index-1: Unlock passes the base to UnlockWiki, and Upgrade
    /// passes base+lv-1.
    /// </summary>
    int[] weaponIndex = new int[] { 31, 26, 21, 11, 41 };

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // The save, the button hide, the character change and the icon notification all happen
        // inside the reward callback, not at click time.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            ES3.Save<int>("TemporaryCharacterId", index);
            adbtn.gameObject.SetActive(false);
            ColonyManager.Instance.ChangeCharacter(index);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCharacterIcon, index - 1);
        });
    }

    private void Unlock()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // Example: balance 500 and price 300 leave 200, which is saved and broadcast.
        if (spaceEssence >= GameConstants.Unlock_Price[index-1])
        {
            spaceEssence -= GameConstants.Unlock_Price[index - 1];
            // lv is reloaded from the save so the upgrade price shown next matches the stored
            // level.
            lv = ES3.Load<int>(Datas.CharacterLv[index-1]);
            ES3.Save<int>("SpaceEssence", spaceEssence);
            unlock = true;
            ES3.Save<bool>(Datas.CharacterUnlock[index-1], true);
            // Unlocking the character currently in temporary use clears the temporary id.
            if (tempIndex == index)
            {
                ES3.Save<int>("TemporaryCharacterId", 0);
            }
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);

            adbtn.gameObject.SetActive(false);
            selectbtn.gameObject.SetActive(true);
            unlockbtn.gameObject.SetActive(false);

            upgradeprice.text = GameConstants.Upgrade_Price[lv].ToString();
            upgradeprice.color = spaceEssence >= GameConstants.Upgrade_Price[lv] ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;

            ColonyManager.Instance.UnlockCharacter(index - 1);
            // Character 1 passes weaponIndex[0], which is 31.
            WeaponManager.UnlockWiki(weaponIndex[index-1]);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    private void Upgrade()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // A locked character, or one at level 5, gets only the click sound.
        if (!unlock)
        {
            return;
        }
        if (lv == 5)
        {
            return;
        }
        // Example: at lv 2 the cost is Upgrade_Price[2], lv becomes 3 and is saved. At lv 5 the
        // price text is not refreshed.
        if (spaceEssence >= GameConstants.Upgrade_Price[lv])
        {
            spaceEssence -= GameConstants.Upgrade_Price[lv];
            lv++;
            ES3.Save<int>("SpaceEssence", spaceEssence);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);

            ES3.Save<int>(Datas.CharacterLv[index-1], lv);
            level.text = "等级 " + lv;
            if (lv < 5)
            {
                upgradeprice.text = GameConstants.Upgrade_Price[lv].ToString();
                upgradeprice.color = spaceEssence >= GameConstants.Upgrade_Price[lv] ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            }
            weapon1icon.sprite = characterData.WeaponIcons[0];
            weapon1icon.SetNativeSize();
            weapon2icon.sprite = characterData.WeaponIcons[1];
            weapon2icon.SetNativeSize();
            // For character 2 reaching lv 3, this passes 3 and then 26+3-1 = 28.
            WeaponManager.UnlockWiki(lv);
            WeaponManager.UnlockWiki(weaponIndex[index - 1]+lv-1);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    private void Select()
    {
        // Returns without the click sound, unlike Unlock and Upgrade.
        if (!unlock)
        {
            return;
        }
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        ES3.Save<int>("CharacterId", index);
        ES3.Save<int>("TemporaryCharacterId", 0);
        ColonyManager.Instance.ChangeCharacter(index);
        // Closes before notifying; the actual removal may wait for the tween rewind.
        Destroy();
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCharacterIcon, index - 1);
    }

    /// <summary>
    /// Runs from Destroy before removal, clearing the texts so a pooled reuse starts blank.
    /// </summary>
    public override void OnClose()
    {
        charactername.text = "";
        info1.text = "";
        level.text = "";
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // If removal was deferred to the tween rewind, input stays blocked until the rewind
        // finishes.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        ColonyManager.Instance.Player.Controller.FreeMovement = true;
    }
}
