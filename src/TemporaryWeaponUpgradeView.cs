/*
 * Lets the player level up three temporary weapons, either by spending SpaceEssence or by watching
 * a reward video. OnInit reads the balance and each slot's level and progress from ES3. Upgrade
 * and the ad callback change those arrays and save them back under the same Datas keys.
 * SelectWeapon, Upgrade and the ad callback then redraw the whole panel for the selected slot
 * index. Levels run 1 to 5, and crossing the current level's threshold moves the weapon to the
 * next level. Game input and free player movement stay blocked from OnInit until DestroyEvent.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using I2.Loc;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class TemporaryWeaponUpgradeView : BaseView
{
    Text coin;
    Button backbtn;

    Button upgradebtn;
    Text upgradeprice;
    Button adbtn;

    Button[] weaponbtns = new Button[3];
    Image[] weaponicons = new Image[3];
    GameObject[] select = new GameObject[3];

    Image weaponicon;
    UIGrid weapongrid;
    Text weaponcurrentlv;
    Text weaponcurrentinfo;
    GameObject weaponmark;
    Text weaponnextlv;
    Text weaponnextinfo;
    Slider weaponexp;
    Text weaponexptext;

    /// <summary>
    /// Per-slot level, 1 to 5, where 5 is the cap; slots 0, 1 and 2 follow the button order set in
    /// Awake and the Datas.TemporaryWeaponLv keys. The display code indexes the name and stat
    /// tables with level - 1, so a level of 0 would read index -1.
    /// </summary>
    private int[] weaponLv = new int[3];
    /// <summary>
    /// Progress toward the next level for each slot. After a level-up the excess is carried over
    /// instead of being reset to zero.
    /// </summary>
    private int[] weaponProgress = new int[3];
    /// <summary>
    /// Local copy of the saved SpaceEssence balance; Upgrade saves it back each time it spends from
    /// it.
    /// </summary>
    private int spaceEssence;
    /// <summary>
    /// Selected slot, 0 to 2; OnInit resets it to 0 every time the view opens.
    /// </summary>
    private int index;

    /// <summary>
    /// Cost of one paid step, the same for every slot, so the price color depends only on the
    /// balance and not on the selected weapon.
    /// </summary>
    private int weaponUpgradePrice = 200;
    /// <summary>
    /// The weapon-data index is weaponId * 5 + level (GetWeaponData is 1-based), so each weapon
    /// owns five consecutive entries. For example, id 7 at level 2 gives 7 * 5 + 2 = 37. These ids
    /// match the 35/45/15 bases in TemporaryWeaponView.
    /// </summary>
    private int[] weaponId = { 7, 9, 3 };
    /// <summary>
    /// Per-slot name prefixes, joined with a weaponLvSuffix entry to build the level title.
    /// </summary>
    private string[] weaponNamePrefix =
    {
        "重机枪", "火箭筒", "自动步枪"
    };
    private string[] weaponLvSuffix =
    {
        "I", "II", "III", "IV", "V"
    };
    /// <summary>
    /// Stat text with one row per slot and one column per level. The current level reads column
    /// level - 1, and the next level reads column level.
    /// </summary>
    private string[][] weaponData =
    {
        new string[] {"攻击力12", "攻击力14", "攻击力16", "攻击力18", "攻击力20"},
        new string[] {"攻击力65", "攻击力70", "攻击力75", "攻击力80", "攻击力90"},
        new string[] {"攻击力15", "攻击力17", "攻击力19", "攻击力21", "攻击力23"}
    };
    /// <summary>
    /// Progress needed to leave levels 1 to 4, indexed by level - 1, so a level 2 weapon needs 200.
    /// Level 5 has no entry because nothing follows it.
    /// </summary>
    private int[] weaponLvProgress = { 50, 200, 450, 800 };

    void Awake()
    {
        coin = this.GetChildComponent<Text>("top/coin/coinvalue");
        backbtn = this.GetChildComponent<Button>("top/backbtn");
        // Destroy ends in DestroyEvent, which releases the input block set in OnInit.
        backbtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        upgradebtn = this.GetChildComponent<Button>("bottom/upgradebtn");
        upgradebtn.onClick.AddListener(() =>
        {
            Upgrade();
        });
        upgradeprice = this.GetChildComponent<Text>("value", upgradebtn.gameObject);
        adbtn = this.GetChildComponent<Button>("bottom/adbtn");
        adbtn.onClick.AddListener(() =>
        {
            UpgradeByAd();
        });

        // Slot 0 is the weapon8btn child, slot 1 is weapon10btn and slot 2 is weapon4btn. This
        // matches the Datas indices that TemporaryWeaponView uses for its weapon8, weapon10 and
        // weapon4 panels.
        weaponbtns[0] = this.GetChildComponent<Button>("bottom/weapon8btn");
        weaponbtns[0].onClick.AddListener(() =>
        {
            SelectWeapon(0);
        });
        weaponicons[0] = this.GetChildComponent<Image>("icon", weaponbtns[0].gameObject);
        select[0] = GetChild("select", weaponbtns[0].gameObject);

        weaponbtns[1] = this.GetChildComponent<Button>("bottom/weapon10btn");
        weaponbtns[1].onClick.AddListener(() =>
        {
            SelectWeapon(1);
        });
        weaponicons[1] = this.GetChildComponent<Image>("icon", weaponbtns[1].gameObject);
        select[1] = GetChild("select", weaponbtns[1].gameObject);

        weaponbtns[2] = this.GetChildComponent<Button>("bottom/weapon4btn");
        weaponbtns[2].onClick.AddListener(() =>
        {
            SelectWeapon(2);
        });
        weaponicons[2] = this.GetChildComponent<Image>("icon", weaponbtns[2].gameObject);
        select[2] = GetChild("select", weaponbtns[2].gameObject);

        weaponicon = this.GetChildComponent<Image>("bottom/weapon/iconbox/icon");
        weapongrid = this.GetChildComponent<UIGrid>("bottom/weapon/text/grid");
        // The level and stat texts are looked up under the grid, so the grid has to be found
        // first. Reposition lays them out again after their visibility changes.
        weaponcurrentlv = this.GetChildComponent<Text>("currentlevel", weapongrid.gameObject);
        weaponcurrentinfo = this.GetChildComponent<Text>("currentinfo", weaponcurrentlv.gameObject);
        weaponmark = GetChild("mark", weapongrid.gameObject);
        weaponnextlv = this.GetChildComponent<Text>("nextlevel", weapongrid.gameObject);
        weaponnextinfo = this.GetChildComponent<Text>("nextinfo", weaponnextlv.gameObject);
        weaponexp = this.GetChildComponent<Slider>("bottom/weapon/text/slider");
        weaponexptext = this.GetChildComponent<Text>("bottom/weapon/text/expnum");

        doTweenId = "temporaryweaponupgrade";
    }

    protected override void OnInit ()
    {
        // Blocks game input and clears any movement already held, so the player does not keep
        // walking behind the panel. DestroyEvent undoes the block and the FreeMovement flag.
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;

        index = 0;

        // The balance and all three slots are read fresh on each open, so changes saved by other
        // views are picked up.
        spaceEssence = ES3.Load<int>("SpaceEssence");
        weaponLv[0] = ES3.Load<int>(Datas.TemporaryWeaponLv[0]);
        weaponLv[1] = ES3.Load<int>(Datas.TemporaryWeaponLv[1]);
        weaponLv[2] = ES3.Load<int>(Datas.TemporaryWeaponLv[2]);
        weaponProgress[0] = ES3.Load<int>(Datas.TemporaryWeaponProgress[0]);
        weaponProgress[1] = ES3.Load<int>(Datas.TemporaryWeaponProgress[1]);
        weaponProgress[2] = ES3.Load<int>(Datas.TemporaryWeaponProgress[2]);

        coin.text = spaceEssence.ToString();

        // At level 5 both upgrade buttons are hidden; Upgrade and UpgradeByAd repeat the level 5
        // check themselves.
        upgradebtn.gameObject.SetActive(weaponLv[index] != 5);
        upgradeprice.color = (spaceEssence >= weaponUpgradePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        adbtn.gameObject.SetActive(weaponLv[index] != 5);

        // Every slot icon is drawn from that slot's own level, but only the selected slot shows
        // its select marker.
        for (int i = 0; i < 3; i++)
        {
            weaponicons[i].sprite = WeaponManager.GetWeaponData(weaponId[i] * 5 + weaponLv[i]).Icon;
            select[i].SetActive(i == index);
        }

        weaponicon.sprite = WeaponManager.GetWeaponData(weaponId[index] * 5 + weaponLv[index]).Icon;
        // The same refresh block appears in OnInit, SelectWeapon, Upgrade and the ad callback, so
        // a change to the panel has to be made in all four.
        weaponcurrentlv.text = weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index] - 1];
        weaponcurrentinfo.text = weaponData[index][weaponLv[index] - 1];
        weaponmark.SetActive(weaponLv[index] != 5);
        weaponnextlv.gameObject.SetActive(weaponLv[index] != 5);
        // The next-level texts index with the level itself, one past the current entry. That entry
        // exists only below level 5, which is why level 5 is checked first.
        weaponnextlv.text = (weaponLv[index] == 5) ? "" : (weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index]]);
        weaponnextinfo.text = (weaponLv[index] == 5) ? "" : (weaponData[index][weaponLv[index]]);
        // The slider fill is progress divided by the current threshold. For example, a level 2
        // weapon with 100 progress shows 100 / 200 = 0.5 and the text 100/200. At level 5 the
        // slider is full and the text is fixed.
        weaponexp.value = (weaponLv[index] == 5) ? 1 : (float)weaponProgress[index] / weaponLvProgress[weaponLv[index] - 1];
        weaponexptext.text = (weaponLv[index] == 5) ? "800/800" : (weaponProgress[index] + "/" + weaponLvProgress[weaponLv[index] - 1]);
        weapongrid.Reposition();
    }

    private void SelectWeapon(int index)
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // The click sound plays even when the slot is already selected; reselecting the same slot
        // does nothing else.
        if (this.index == index)
        {
            return;
        }
        // The parameter shadows the field, so the field is set through this before the refresh
        // below reads index.
        this.index = index;

        upgradebtn.gameObject.SetActive(weaponLv[index] != 5);
        upgradeprice.color = (spaceEssence >= weaponUpgradePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        adbtn.gameObject.SetActive(weaponLv[index] != 5);

        for (int i = 0; i < 3; i++)
        {
            weaponicons[i].sprite = WeaponManager.GetWeaponData(weaponId[i] * 5 + weaponLv[i]).Icon;
            select[i].SetActive(i == index);
        }

        weaponicon.sprite = WeaponManager.GetWeaponData(weaponId[index] * 5 + weaponLv[index]).Icon;
        weaponcurrentlv.text = weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index] - 1];
        weaponcurrentinfo.text = weaponData[index][weaponLv[index] - 1];
        weaponmark.SetActive(weaponLv[index] != 5);
        weaponnextlv.gameObject.SetActive(weaponLv[index] != 5);
        weaponnextlv.text = (weaponLv[index] == 5) ? "" : (weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index]]);
        weaponnextinfo.text = (weaponLv[index] == 5) ? "" : (weaponData[index][weaponLv[index]]);
        weaponexp.value = (weaponLv[index] == 5) ? 1 : (float)weaponProgress[index] / weaponLvProgress[weaponLv[index] - 1];
        weaponexptext.text = (weaponLv[index] == 5) ? "800/800" : (weaponProgress[index] + "/" + weaponLvProgress[weaponLv[index] - 1]);
        weapongrid.Reposition();
    }

    private void Upgrade()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // A level 5 weapon has no threshold in weaponLvProgress, so this check keeps level - 1
        // inside that table.
        if(weaponLv[index] == 5)
        {
            return;
        }
        // If the balance is short, nothing is spent and the free-essence view opens instead.
        if(spaceEssence >= weaponUpgradePrice)
        {
            spaceEssence -= weaponUpgradePrice;
            ES3.Save<int>("SpaceEssence", spaceEssence);
            // Each paid step adds ten progress. From level 1 with 0 progress, five steps (1000
            // essence) reach 50, and the weapon moves to level 2 with 0 left.
            weaponProgress[index] += 10;
            if (weaponProgress[index] >= weaponLvProgress[weaponLv[index] - 1])
            {
                // The excess over the threshold carries into the new level, and at most one level
                // is gained per step.
                weaponProgress[index] -= weaponLvProgress[weaponLv[index] - 1];
                weaponLv[index]++;
            }
            ES3.Save<int>(Datas.TemporaryWeaponLv[index], weaponLv[index]);
            ES3.Save<int>(Datas.TemporaryWeaponProgress[index], weaponProgress[index]);

            coin.text = spaceEssence.ToString();

            upgradebtn.gameObject.SetActive(weaponLv[index] != 5);
            upgradeprice.color = (spaceEssence >= weaponUpgradePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            adbtn.gameObject.SetActive(weaponLv[index] != 5);

            for (int i = 0; i < 3; i++)
            {
                weaponicons[i].sprite = WeaponManager.GetWeaponData(weaponId[i] * 5 + weaponLv[i]).Icon;
                select[i].SetActive(i == index);
            }

            weaponicon.sprite = WeaponManager.GetWeaponData(weaponId[index] * 5 + weaponLv[index]).Icon;
            weaponcurrentlv.text = weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index] - 1];
            weaponcurrentinfo.text = weaponData[index][weaponLv[index] - 1];
            weaponmark.SetActive(weaponLv[index] != 5);
            weaponnextlv.gameObject.SetActive(weaponLv[index] != 5);
            weaponnextlv.text = (weaponLv[index] == 5) ? "" : (weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index]]);
            weaponnextinfo.text = (weaponLv[index] == 5) ? "" : (weaponData[index][weaponLv[index]]);
            weaponexp.value = (weaponLv[index] == 5) ? 1 : (float)weaponProgress[index] / weaponLvProgress[weaponLv[index] - 1];
            weaponexptext.text = (weaponLv[index] == 5) ? "800/800" : (weaponProgress[index] + "/" + weaponLvProgress[weaponLv[index] - 1]);
            weapongrid.Reposition();
            // Tells UpdateCoin listeners the new balance. The ad path does not send this because
            // it leaves the balance unchanged.
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    private void UpgradeByAd()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        if (weaponLv[index] == 5)
        {
            return;
        }
        // Progress changes only when AdManager runs this callback, and the callback reads index
        // and weaponLv at that moment.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            // Each ad adds twenty progress. A level 1 weapon at 40 goes to 60, passes the
            // threshold of 50, and becomes level 2 with 10 left.
            weaponProgress[index] += 20;
            if (weaponProgress[index] >= weaponLvProgress[weaponLv[index] - 1])
            {
                weaponProgress[index] -= weaponLvProgress[weaponLv[index] - 1];
                weaponLv[index]++;
            }
            ES3.Save<int>(Datas.TemporaryWeaponLv[index], weaponLv[index]);
            ES3.Save<int>(Datas.TemporaryWeaponProgress[index], weaponProgress[index]);

            // The balance does not change on this path; this line only redraws it.
            coin.text = spaceEssence.ToString();

            upgradebtn.gameObject.SetActive(weaponLv[index] != 5);
            upgradeprice.color = (spaceEssence >= weaponUpgradePrice) ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            adbtn.gameObject.SetActive(weaponLv[index] != 5);

            for (int i = 0; i < 3; i++)
            {
                weaponicons[i].sprite = WeaponManager.GetWeaponData(weaponId[i] * 5 + weaponLv[i]).Icon;
                select[i].SetActive(i == index);
            }

            weaponicon.sprite = WeaponManager.GetWeaponData(weaponId[index] * 5 + weaponLv[index]).Icon;
            weaponcurrentlv.text = weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index] - 1];
            weaponcurrentinfo.text = weaponData[index][weaponLv[index] - 1];
            weaponmark.SetActive(weaponLv[index] != 5);
            weaponnextlv.gameObject.SetActive(weaponLv[index] != 5);
            weaponnextlv.text = (weaponLv[index] == 5) ? "" : (weaponNamePrefix[index] + weaponLvSuffix[weaponLv[index]]);
            weaponnextinfo.text = (weaponLv[index] == 5) ? "" : (weaponData[index][weaponLv[index]]);
            weaponexp.value = (weaponLv[index] == 5) ? 1 : (float)weaponProgress[index] / weaponLvProgress[weaponLv[index] - 1];
            weaponexptext.text = (weaponLv[index] == 5) ? "800/800" : (weaponProgress[index] + "/" + weaponLvProgress[weaponLv[index] - 1]);
            weapongrid.Reposition();
        });
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // Base teardown runs first; then input and movement are released again.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
    }
}
