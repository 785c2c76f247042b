/*
 * Shows the three temporary weapons and lets the player unlock each one once with SpaceEssence.
 * OnInit reads the balance, each weapon's level and its unlocked flag from ES3, using the same
 * Datas indices 0, 1 and 2 as TemporaryWeaponUpgradeView. For each weapon it then draws the icon,
 * the titled name, the buy button and the unlocked marker. Each Active method checks the flag and
 * the balance, then spends, saves and redraws that one weapon, or opens the free-essence view if
 * the balance is short. Input stays blocked while the view is open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

public class TemporaryWeaponView : BaseView {
    Text coin;
    Button backbtn;

    Image weapon8icon;
    Text weapon8name;
    Button weapon8btn;

    Text weapon8price;
    GameObject weapon8actived;
    Image weapon10icon;
    Text weapon10name;
    Button weapon10btn;

    Text weapon10price;
    GameObject weapon10actived;
    Image weapon4icon;
    Text weapon4name;
    Button weapon4btn;

    Text weapon4price;
    GameObject weapon4actived;

    /// <summary>
    /// Unlock prices, all 1200. The price text color compares the balance against these values.
    /// </summary>
    private int weapon8ActivePrice = 1200;
    private int weapon10ActivePrice = 1200;
    private int weapon4ActivePrice = 1200;

    private int spaceEssence;

    private int weapon8Lv;
    /// <summary>
    /// Unlocked flag. Once it is set and saved, later clicks on that weapon's Active method return
    /// at once.
    /// </summary>
    private bool weapon8Actived;

    private int weapon10Lv;
    private bool weapon10Actived;

    private int weapon4Lv;
    private bool weapon4Actived;

    private string[] weaponLvSuffix =
    {
        "I", "II", "III", "IV", "V"
    };

    void Awake()
    {
        coin = this.GetChildComponent<Text>("top/coin/coinvalue");
        backbtn = this.GetChildComponent<Button>("top/backbtn");
        backbtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        // Each weapon's widgets live under its own bottom/weaponN panel, and the price text is a
        // child of the buy button.
        weapon8icon = this.GetChildComponent<Image>("bottom/weapon8/iconbox/icon");
        weapon8name = this.GetChildComponent<Text>("bottom/weapon8/text/title");
        weapon8btn = this.GetChildComponent<Button>("bottom/weapon8/buybtn");
        weapon8btn.onClick.AddListener(() =>
        {
            ActiveWeapon8();
        });
        weapon8price = this.GetChildComponent<Text>("value", weapon8btn.gameObject);
        weapon8actived = this.GetChild("bottom/weapon8/actived");

        weapon10icon = this.GetChildComponent<Image>("bottom/weapon10/iconbox/icon");
        weapon10name = this.GetChildComponent<Text>("bottom/weapon10/text/title");
        weapon10btn = this.GetChildComponent<Button>("bottom/weapon10/buybtn");
        weapon10btn.onClick.AddListener(() =>
        {
            ActiveWeapon10();
        });
        weapon10price = this.GetChildComponent<Text>("value", weapon10btn.gameObject);
        weapon10actived = this.GetChild("bottom/weapon10/actived");

        weapon4icon = this.GetChildComponent<Image>("bottom/weapon4/iconbox/icon");
        weapon4name = this.GetChildComponent<Text>("bottom/weapon4/text/title");
        weapon4btn = this.GetChildComponent<Button>("bottom/weapon4/buybtn");
        weapon4btn.onClick.AddListener(() =>
        {
            ActiveWeapon4();
        });
        weapon4price = this.GetChildComponent<Text>("value", weapon4btn.gameObject);
        weapon4actived = this.GetChild("bottom/weapon4/actived");

        doTweenId = "temporaryweapon";
    }

    protected override void OnInit()
    {
        // Blocks game input and clears held movement while the view is open; DestroyEvent releases
        // both.
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;

        // Levels and flags are read fresh on each open. A level must be 1 to 5, because the title
        // uses level - 1 as the suffix index.
        spaceEssence = ES3.Load<int>("SpaceEssence");
        weapon8Lv = ES3.Load<int>(Datas.TemporaryWeaponLv[0]);
        weapon8Actived = ES3.Load<bool>(Datas.TemporaryWeaponActived[0]);
        weapon10Lv = ES3.Load<int>(Datas.TemporaryWeaponLv[1]);
        weapon10Actived = ES3.Load<bool>(Datas.TemporaryWeaponActived[1]);
        weapon4Lv = ES3.Load<int>(Datas.TemporaryWeaponLv[2]);
        weapon4Actived = ES3.Load<bool>(Datas.TemporaryWeaponActived[2]);
       
        coin.text = spaceEssence.ToString();

        // Base 35 is weaponId 7 * 5 from the upgrade screen. GetWeaponData is 1-based, so adding
        // the level picks that level's entry (level 3 gives 38), the weapon LevelManager spawns.
        weapon8icon.sprite = WeaponManager.GetWeaponData(35 + weapon8Lv).Icon;
        weapon8name.text = "重机枪" + weaponLvSuffix[weapon8Lv - 1];
        // The buy button and the unlocked marker are opposites, so exactly one of them shows.
        weapon8btn.gameObject.SetActive(!weapon8Actived);
        weapon8price.color = (spaceEssence >= weapon8ActivePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        weapon8actived.SetActive(weapon8Actived);

        // Base 45 is weaponId 9 * 5. The name suffix uses the level - 1 index.
        weapon10icon.sprite = WeaponManager.GetWeaponData(45 + weapon10Lv).Icon;
        weapon10name.text = "火箭筒" + weaponLvSuffix[weapon10Lv - 1];
        weapon10btn.gameObject.SetActive(!weapon10Actived);
        weapon10price.color = (spaceEssence >= weapon10ActivePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        weapon10actived.SetActive(weapon10Actived);

        // Base 15 is weaponId 3 * 5, so a level 1 weapon reads entry 16.
        weapon4icon.sprite = WeaponManager.GetWeaponData(15 + weapon4Lv).Icon;
        weapon4name.text = "自动步枪" + weaponLvSuffix[weapon4Lv - 1];
        weapon4btn.gameObject.SetActive(!weapon4Actived);
        weapon4price.color = (spaceEssence >= weapon4ActivePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        weapon4actived.SetActive(weapon4Actived);
    }

    public void ActiveWeapon8()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // An already unlocked weapon only plays the click sound.
        if (weapon8Actived)
        {
            return;
        }
        if (spaceEssence >= weapon8ActivePrice)
        {
            spaceEssence -= weapon8ActivePrice;
            // The balance is saved before the flag, each under its own key, and UpdateCoin then
            // passes the new balance to listeners.
            ES3.Save<int>("SpaceEssence", spaceEssence);
            weapon8Actived = true;
            ES3.Save<bool>(Datas.TemporaryWeaponActived[0], weapon8Actived);
            coin.text = spaceEssence.ToString();
            weapon8btn.gameObject.SetActive(!weapon8Actived);
            // The color is recomputed for the new balance even though the buy button is now
            // hidden.
            weapon8price.color = (spaceEssence >= weapon8ActivePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            weapon8actived.SetActive(weapon8Actived);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            // If the balance is short, nothing is spent and the free-essence view opens.
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    public void ActiveWeapon10()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        if (weapon10Actived)
        {
            return;
        }
        if (spaceEssence >= weapon10ActivePrice)
        {
            spaceEssence -= weapon10ActivePrice;
            ES3.Save<int>("SpaceEssence", spaceEssence);
            weapon10Actived = true;
            ES3.Save<bool>(Datas.TemporaryWeaponActived[1], weapon10Actived);
            coin.text = spaceEssence.ToString();
            weapon10btn.gameObject.SetActive(!weapon10Actived);
            weapon10price.color = (spaceEssence >= weapon10ActivePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            weapon10actived.SetActive(weapon10Actived);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    /// <summary>
    /// Follows the same steps as ActiveWeapon8, for the weapon stored under Datas index 2.
    /// </summary>
    public void ActiveWeapon4()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        if (weapon4Actived)
        {
            return;
        }
        if (spaceEssence >= weapon8ActivePrice)
        {
            spaceEssence -= weapon8ActivePrice;
            ES3.Save<int>("SpaceEssence", spaceEssence);
            weapon4Actived = true;
            ES3.Save<bool>(Datas.TemporaryWeaponActived[2], weapon4Actived);
            coin.text = spaceEssence.ToString();
            weapon4btn.gameObject.SetActive(!weapon4Actived);
            weapon4price.color = (spaceEssence >= weapon4ActivePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            weapon4actived.SetActive(weapon4Actived);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        // Releases what OnInit blocked, after the base teardown has run.
        InputManager.InputBlock = false;
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
    }
}
