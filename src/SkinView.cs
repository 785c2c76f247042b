/*
 * Drives a character and skin picker: five character slots, each with three skins, kept in flat
 * saved arrays where a skin's entry is (character - 1) * 3 + skin slot, so character 2 skin 1 is
 * entry 4. OnInit loads the coin balance, unlock flags, saved skin per character and any ad-trial
 * skin, then opens the saved character. SelectCharacter in turn calls SelectSkin, which sets the
 * ad, buy and select buttons. Buying, unlocking, confirming and ad trials write back to storage
 * and to ColonyManager.
 */
using DG.Tweening;
using I2.Loc;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using CharacterData = MoreMountains.TopDownEngine.CharacterData;

public class SkinView : BaseView
{
    /// <summary>
    /// Three skin slots per character; index i in these arrays is the 0-based skin slot.
    /// </summary>
    private Button[] skinbtn = new Button[3];
    private GameObject[] skinselect = new GameObject[3];
    private GameObject[] skinused = new GameObject[3];
    private Image[] skinicon = new Image[3];
    /// <summary>
    /// Five character slots; element i belongs to character i + 1.
    /// </summary>
    private Button[] playerbtn = new Button[5];
    private GameObject[] playerselect = new GameObject[5];
    private Image[] playericon = new Image[5];
    private GameObject[] skillinfoRoot = new GameObject[2];
    private Text coin;
    private Button backbtn;
    private Button adbtn;
    private Button buybtn;
    private Text buyprice;
    private Button selectbtn;
    private Button unlockbtn;
    private Text unlockprice;
    private Text skinname;
    private Text skinfx;
    private Image skinmodel;
    private Animator skinanimator;
    private DOTweenAnimation error;
    private NovaButton skill1btn;
    private Image skill1icon;
    private Text skill1name;
    private Text skill1info;
    private NovaButton skill2btn;
    private Image skill2icon;
    private Text skill2name;
    private Text skill2info;

    /// <summary>
    /// 1-based character shown, as passed to SelectCharacter; -1 until OnInit so its first call is
    /// not skipped by the same-index check.
    /// </summary>
    private int characterIndex = -1;
    /// <summary>
    /// 0-based skin slot shown; SelectCharacter resets it to -1 so the SelectSkin call that follows
    /// always refreshes.
    /// </summary>
    private int skinIndex = -1;
    /// <summary>
    /// The 0..2 slot of the ad-trial skin of the character in play; -1 means no ad-trial skin is
    /// active.
    /// </summary>
    private int tempSkinIndex = -1;

    private int spaceEssence;
    /// <summary>
    /// Skin ownership for all characters, flat-indexed as (characterIndex - 1) * 3 + skin slot.
    /// </summary>
    private bool[] skinUnlockList;
    /// <summary>
    /// Saved skin slot per character, indexed by characterIndex - 1.
    /// </summary>
    private int[] skinIndexList;
    /// <summary>
    /// Data of the skin shown, set by SelectSkin and read by BuySkin for the price.
    /// </summary>
    private CharacterData characterData;
    /// <summary>
    /// Whether the shown character is unlocked; while false, SelectSkin hides the ad, buy and
    /// select buttons.
    /// </summary>
    private bool unlock;

    /// <summary>
    /// One entry per character, indexed by characterIndex - 1 and passed to
    /// WeaponManager.UnlockWiki when that character is unlocked.
    /// </summary>
    private int[] weaponIndex = new int[] { 31, 26, 21, 11, 41 };

    private void Awake()
    {
        coin = GetChildComponent<Text>("root/coin/coinvalue");
        backbtn = GetChildComponent<Button>("root/backbtn");
        backbtn.onClick.AddListener(() => { Destroy(); });
        adbtn = GetChildComponent<Button>("root/adbtn");
        adbtn.onClick.AddListener(() => { Ad(); });
        buybtn = GetChildComponent<Button>("root/buybtn");
        buybtn.onClick.AddListener(() => { BuySkin(); });
        buyprice = GetChildComponent<Text>("value", buybtn.gameObject);
        selectbtn = GetChildComponent<Button>("root/selectbtn");
        selectbtn.onClick.AddListener(() => { Confirm(); });
        unlockbtn = GetChildComponent<Button>("root/unlockbtn");
        unlockbtn.onClick.AddListener(() => { Unlock(); });
        unlockprice = GetChildComponent<Text>("value", unlockbtn.gameObject);
        skinname = GetChildComponent<Text>("root/info/name");
        skinfx = GetChildComponent<Text>("root/info/effect");
        skinmodel = GetChildComponent<Image>("root/info/model");
        skinanimator = skinmodel.GetComponent<Animator>();
        for (var i = 0; i < skinbtn.Length; i++)
        {
            skinbtn[i] = GetChildComponent<Button>("root/info/skin" + (i + 1));
            // Copy of i so each listener keeps its own slot; a for loop shares one variable across
            // iterations, so capturing i would give every button the final value.
            var temp = i;
            skinbtn[i].onClick.AddListener(() => { SelectSkin(temp); });
            skinselect[i] = GetChild("select", skinbtn[i].gameObject);
            skinused[i] = GetChild("used", skinbtn[i].gameObject);
            skinicon[i] = GetChildComponent<Image>("mask/icon", skinbtn[i].gameObject);
        }

        for (var i = 0; i < playerbtn.Length; i++)
        {
            playerbtn[i] = GetChildComponent<Button>("root/list/player" + (i + 1));
            // Character ids are 1-based, so button i selects character i + 1.
            var temp = i + 1;
            playerbtn[i].onClick.AddListener(() => { SelectCharacter(temp); });
            playerselect[i] = GetChild("select", playerbtn[i].gameObject);
            playericon[i] = GetChildComponent<Image>("mask/icon", playerbtn[i].gameObject);
        }

        error = transform.Find("tips").GetComponent<DOTweenAnimation>();

        var skill1 = GetChild("root/info/skill/skill1");
        skill1btn = GetChildComponent<NovaButton>("skillbase", skill1);
        // Skill details show only while the icon is held down.
        skill1btn.onPointDown = (() => { OnPressed(0, true); });
        skill1btn.onPointUp = (() => { OnPressed(0, false); });
        skill1icon = GetChildComponent<Image>("skillbase/mask/skillicon", skill1);
        skill1name = GetChildComponent<Text>("info/name", skill1);
        skill1info = GetChildComponent<Text>("info/skillinfo", skill1);
        skillinfoRoot[0] = GetChild("skill1/info");

        var skill2 = GetChild("root/info/skill/skill2");
        skill2btn = GetChildComponent<NovaButton>("skillbase", skill2);
        skill2btn.onPointDown = (() => { OnPressed(1, true); });
        skill2btn.onPointUp = (() => { OnPressed(1, false); });
        skill2icon = GetChildComponent<Image>("skillbase/mask/skillicon", skill2);
        skill2name = GetChildComponent<Text>("info/name", skill2);
        skill2info = GetChildComponent<Text>("info/skillinfo", skill2);
        skillinfoRoot[1] = GetChild("skill2/info");

        doTweenId = "skin";
    }

    protected override void ViewBind()
    {
        base.ViewBind();

        RegisterAction(nameof(SkinViewAction));
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Loads persisted state before SelectCharacter, which reads skinIndexList, skinUnlockList
        // and tempSkinIndex.
        spaceEssence = ES3.Load<int>("SpaceEssence");
        coin.text = spaceEssence.ToString();
        tempSkinIndex = ES3.Load<int>("TemporaryCharacterSkinId");
        skinUnlockList = ES3.Load<bool[]>("CharacterSkinUnlock");
        skinIndexList = ES3.Load<int[]>("CharacterSkinIndex");
        SelectCharacter(ES3.Load<int>("CharacterId"));

        for (int i = 0; i < playericon.Length; i++)
        {
            // Entry i * 3 is skin 0 of character i + 1; locked characters get the lock icon.
            playericon[i].sprite = ES3.Load<bool>(Datas.CharacterUnlock[i])
                ? CharacterManager.GetCharacterData(i * 3).UIIcon
                : CharacterManager.GetCharacterData(i * 3).UILockIcon;
            playericon[i].SetNativeSize();
        }
    }

    /// <summary>
    /// Keeps the cached balance checked by BuySkin and Unlock in step with the label.
    /// </summary>
    public void UpdateCoin(int spaceEssence)
    {
        this.spaceEssence = spaceEssence;
        coin.text = spaceEssence.ToString();
    }

    private void SelectSkin(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        // Reselecting the shown slot does nothing; SelectCharacter sets skinIndex to -1 beforehand
        // to force a refresh.
        if (skinIndex == index)
        {
            return;
        }

        skinIndex = index;
        for (var i = 0; i < skinselect.Length; i++)
        {
            skinselect[i].SetActive(i == skinIndex);
        }

        characterData = CharacterManager.GetCharacterData((characterIndex - 1) * 3 + skinIndex);
        skinname.text = characterData.Name;
        skinfx.text = characterData.SkinFx;

        skinmodel.sprite = characterData.UIIcon;
        skinmodel.SetNativeSize();

        skinanimator.runtimeAnimatorController = characterData.Animator;
        // Ad trial offered only for an unowned skin of an unlocked character, unless it is already
        // the running trial of the character in play.
        if (unlock && !skinUnlockList[(characterIndex - 1) * 3 + skinIndex] &&
            !(characterIndex == GameManager.Instance.CharacterId && tempSkinIndex == skinIndex))
        {
            adbtn.gameObject.SetActive(true);
        }
        else
        {
            adbtn.gameObject.SetActive(false);
        }

        // Buy offered for any unowned skin of an unlocked character, including one on trial.
        if (unlock && !skinUnlockList[(characterIndex - 1) * 3 + skinIndex])
        {
            buybtn.gameObject.SetActive(true);
        }
        else
        {
            buybtn.gameObject.SetActive(false);
        }

        buyprice.text = characterData.SkinPrice.ToString();

        // Select offered for an owned skin that is not the one worn: the trial slot when a trial
        // runs and this is the character in play, otherwise the saved slot. Example: character 2
        // in play with trial slot 2 and saved slot 0; picking slot 0 shows Select, since slot 2 is
        // worn.
        if (unlock && skinUnlockList[(characterIndex - 1) * 3 + skinIndex] &&
            !(skinIndex == (tempSkinIndex == -1 || characterIndex != GameManager.Instance.CharacterId
                ? skinIndexList[characterIndex - 1]
                : tempSkinIndex)))
        {
            selectbtn.gameObject.SetActive(true);
        }
        else
        {
            selectbtn.gameObject.SetActive(false);
        }

        var skill1 = SkillManager.GetSkillListData(characterData.Skill1ID);
        skill1icon.sprite = skill1.Icon;
        skill1name.text = skill1.ItemName;
        skill1info.text = skill1.Description;

        var skill2 = SkillManager.GetSkillListData(characterData.Skill2ID);
        skill2icon.sprite = skill2.Icon;
        skill2name.text = skill2.ItemName;
        skill2info.text = skill2.Description;
    }

    private void SelectCharacter(int index)
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        if (characterIndex == index)
        {
            return;
        }

        characterIndex = index;
        // Loaded before SelectSkin below, which uses it to choose the buttons.
        unlock = ES3.Load<bool>(Datas.CharacterUnlock[index - 1]);

        for (var i = 0; i < playerselect.Length; i++)
        {
            playerselect[i].SetActive(i == characterIndex - 1);
        }

        skinIndex = -1;
        // Marks the worn slot by the same rule SelectSkin uses for the select button.
        for (var i = 0; i < skinused.Length; i++)
        {
            skinused[i].SetActive(i == (tempSkinIndex == -1 ||
                                        characterIndex != GameManager.Instance.CharacterId
                ? skinIndexList[characterIndex - 1]
                : tempSkinIndex));
        }

        // Opens on the saved skin, not on a trial skin.
        SelectSkin(skinIndexList[characterIndex - 1]);
        for (var i = 0; i < skinicon.Length; i++)
        {
            skinicon[i].sprite = skinUnlockList[(characterIndex - 1) * 3 + i]
                ? CharacterManager.GetCharacterData((characterIndex - 1) * 3 + i).UIIcon
                : CharacterManager.GetCharacterData((characterIndex - 1) * 3 + i).UILockIcon;
            skinicon[i].SetNativeSize();
        }

        // The unlock price list is indexed 0-based, one entry per character.
        unlockbtn.gameObject.SetActive(!unlock);
        unlockprice.text = GameConstants.Unlock_Price[index - 1].ToString();
    }

    private void Confirm()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        // Returns without saving when the choice is already in effect. With no trial this means
        // skinIndex equals the saved slot; with a trial it needs skinIndex to equal the trial slot
        // and either this to be the character in play or the slot to be saved as well.
        if ((characterIndex == GameManager.Instance.CharacterId || skinIndex == skinIndexList[characterIndex - 1]) &&
            skinIndex == (tempSkinIndex == -1 ? skinIndexList[characterIndex - 1] : tempSkinIndex))
        {
            return;
        }

        if (skinIndex != skinIndexList[characterIndex - 1])
        {
            skinIndexList[characterIndex - 1] = skinIndex;
        }

        for (var i = 0; i < skinused.Length; i++)
        {
            skinused[i].SetActive(i == skinIndexList[characterIndex - 1]);
        }

        // Confirming ends any ad trial, so the trial slot is cleared and saved as -1.
        ES3.Save<int[]>("CharacterSkinIndex", skinIndexList);
        tempSkinIndex = -1;
        ES3.Save<int>("TemporaryCharacterSkinId", tempSkinIndex);

        selectbtn.gameObject.SetActive(false);

        // Only the character in play is reskinned; other characters just get their saved slot
        // updated.
        if (characterIndex == GameManager.Instance.CharacterId)
        {
            ColonyManager.Instance.ChangeCharacterSkin(skinIndex, false);
        }
    }

    private void BuySkin()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        // Guards against buying an owned skin again.
        if (skinUnlockList[(characterIndex - 1) * 3 + skinIndex])
        {
            return;
        }

        // With too few coins the E_FreeSpaceEssence view opens and nothing is bought.
        if (spaceEssence < characterData.SkinPrice)
        {
            UIManager.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
            return;
        }

        // Deducts, saves the balance and notifies other views before marking the skin owned.
        spaceEssence -= characterData.SkinPrice;
        ES3.Save<int>("SpaceEssence", spaceEssence);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        skinUnlockList[(characterIndex - 1) * 3 + skinIndex] = true;
        // Refreshes all three slot icons so the bought one drops its lock icon.
        for (var i = 0; i < skinicon.Length; i++)
        {
            skinicon[i].sprite = skinUnlockList[(characterIndex - 1) * 3 + i]
                ? CharacterManager.GetCharacterData((characterIndex - 1) * 3 + i).UIIcon
                : CharacterManager.GetCharacterData((characterIndex - 1) * 3 + i).UILockIcon;
        }

        ES3.Save<bool[]>("CharacterSkinUnlock", skinUnlockList);

        // An owned skin can no longer be bought or trialled, but can be confirmed.
        adbtn.gameObject.SetActive(false);
        buybtn.gameObject.SetActive(false);
        selectbtn.gameObject.SetActive(true);
    }

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        // Trials apply only to the character in play; for others the tips animation is replayed
        // instead.
        if (characterIndex != GameManager.Instance.CharacterId)
        {
            error.DORestart();
            return;
        }

        // The callback reads skinIndex when it runs, so it trials whatever slot is shown then;
        // ChangeCharacterSkin gets true here and false in Confirm.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            tempSkinIndex = skinIndex;
            for (var i = 0; i < skinused.Length; i++)
            {
                skinused[i].SetActive(i == tempSkinIndex);
            }

            ES3.Save<int>("TemporaryCharacterSkinId", tempSkinIndex);

            adbtn.gameObject.SetActive(false);

            ColonyManager.Instance.ChangeCharacterSkin(skinIndex, true);
        });
    }

    private void Unlock()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);

        // No already-unlocked check here; the unlock button is shown only while the character is
        // locked.
        if (spaceEssence < GameConstants.Unlock_Price[characterIndex - 1])
        {
            UIManager.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
            return;
        }

        spaceEssence -= GameConstants.Unlock_Price[characterIndex - 1];
        ES3.Save<int>("SpaceEssence", spaceEssence);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        unlock = true;
        ES3.Save<bool>(Datas.CharacterUnlock[characterIndex - 1], true);
        playericon[characterIndex - 1].sprite = CharacterManager.GetCharacterData((characterIndex - 1) * 3).UIIcon;
        playericon[characterIndex - 1].SetNativeSize();

        // Same ad and buy rules as SelectSkin, now with the character unlocked.
        if (!skinUnlockList[(characterIndex - 1) * 3 + skinIndex] &&
            !(characterIndex == GameManager.Instance.CharacterId && tempSkinIndex == skinIndex))
        {
            adbtn.gameObject.SetActive(true);
        }
        else
        {
            adbtn.gameObject.SetActive(false);
        }

        if (!skinUnlockList[(characterIndex - 1) * 3 + skinIndex])
        {
            buybtn.gameObject.SetActive(true);
        }
        else
        {
            buybtn.gameObject.SetActive(false);
        }

        selectbtn.gameObject.SetActive(false);
        unlockbtn.gameObject.SetActive(false);

        // UnlockCharacter and the UpdateCharacterIcon notice take the 0-based index,
        // ChangeCharacter the 1-based one.
        ColonyManager.Instance.UnlockCharacter(characterIndex - 1);
        WeaponManager.UnlockWiki(weaponIndex[characterIndex - 1]);
        ColonyManager.Instance.ChangeCharacter(characterIndex);

        UINotify.Get().SendNotification(UIEvent.UpdateCharacterIcon, characterIndex - 1);
    }

    void OnPressed(int index, bool active)
    {
        // Index 0 or 1 picks the first or second skill panel.
        skillinfoRoot[index].SetActive(active);
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);

        // Closing also closes the fitting room and sends ShowView to other views.
        ColonyManager.Instance.CloseFittingRoom();
        UINotify.Get().SendNotification(UIEvent.ShowView);
    }
}
