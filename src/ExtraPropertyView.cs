/*
 * Runs a shop screen where the player spends the saved SpaceEssence balance on three permanent
 * upgrades: armor, health and magazine. Awake wires each row's buy button, price text and level
 * text. OnInit loads the balance and the three levels from ES3 save data, works out each next
 * price and fills in the labels. Each Upgrade method then deducts the price, saves, raises a level
 * and redraws the labels. The balance, levels and prices live in fields between presses, so OnInit
 * must run before any buy button fires.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.InventoryEngine;

public class ExtraPropertyView : BaseView
{
    private Text coin;
    private Button backbtn;
    private Button extraarmorbtn;
    private Text extraarmorprice;
    private Text extraarmor;
    private Button extrahealthbtn;
    private Text extrahealthprice;
    private Text extrahealth;
    private Button extramagazinebtn;
    private Text extramagazineprice;
    private Text extramagazine;
    /// <summary>
    /// Local copy of the saved balance; every purchase writes it back at once under the
    /// "SpaceEssence" key.
    /// </summary>
    private int spaceEssence;
    private int extraarmorLv;
    /// <summary>
    /// Cached price of the next armor level; purchases compare the balance against it, and it is
    /// recomputed after each purchase.
    /// </summary>
    private int extraarmorPrice;
    private int extrahealthLv;
    private int extrahealthPrice;
    private int extramagazineLv;
    private int extramagazinePrice;
    /// <summary>
    /// Base prices for armor, health and magazine, in that index order; the next price of an
    /// upgrade is its base times (level + 1) squared.
    /// </summary>
    private int[] extraPropertyPrice = { 600, 800, 400 };
    private void Awake()
    {
        coin = this.GetChildComponent<Text>("top/coin/coinvalue");
        backbtn = this.GetChildComponent<Button>("top/backbtn");
        backbtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        // Each row keeps its buy button under "buybtn", and that button's own "value" child shows
        // the price.
        extraarmorbtn = this.GetChildComponent<Button>("buybtn", GetChild("bottom/armor").gameObject);
        extraarmorbtn.onClick.AddListener(() =>
        {
            UpgradeArmor();
        });
        extraarmorprice = this.GetChildComponent<Text>("value", extraarmorbtn.gameObject);
        extraarmor = this.GetChildComponent<Text>("bottom/armor/text/current");

        extrahealthbtn = this.GetChildComponent<Button>("buybtn", GetChild("bottom/health").gameObject);
        extrahealthbtn.onClick.AddListener(() =>
        {
            UpgradeHealth();
        });
        extrahealthprice = this.GetChildComponent<Text>("value", extrahealthbtn.gameObject);
        extrahealth = this.GetChildComponent<Text>("bottom/health/text/current");

        extramagazinebtn = this.GetChildComponent<Button>("buybtn", GetChild("bottom/magazine").gameObject);
        extramagazinebtn.onClick.AddListener(() =>
        {
            UpgradeMagazine();
        });
        extramagazineprice = this.GetChildComponent<Text>("value", extramagazinebtn.gameObject);
        extramagazine = this.GetChildComponent<Text>("bottom/magazine/text/current");

        doTweenId = "extraproperty";
    }

    protected override void OnInit()
    {
        // Input is blocked, movement zeroed and free movement turned off while the shop is open;
        // DestroyEvent turns these back.
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        ColonyManager.Instance.Player.Controller.FreeMovement = false;

        spaceEssence = ES3.Load<int>("SpaceEssence");
        extraarmorLv = ES3.Load<int>("ExtraArmor");
        extrahealthLv = ES3.Load<int>("ExtraHealth");
        // The magazine upgrade is stored as a fraction, 0.1 per level, and turned back into a
        // level here. The float division can land just under a whole number (for example
        // 0.3f / 0.1f giving 2.9999), so it is rounded to the nearest level.
        extramagazineLv = Mathf.RoundToInt(ES3.Load<float>("ExtraMagazine") / 0.1f);

        coin.text = spaceEssence.ToString();
        // The price is for the level about to be bought: armor at level 0 costs 600 * 1 = 600, at
        // level 1 600 * 4 = 2400, at level 2 600 * 9 = 5400. Pow returns a float, so it is rounded
        // to an int before multiplying.
        extraarmorPrice = extraPropertyPrice[0] * Mathf.RoundToInt(Mathf.Pow(extraarmorLv + 1, 2));
        extraarmorprice.text = extraarmorPrice.ToString();
        // The price is tinted by whether the current balance covers it.
        extraarmorprice.color = spaceEssence >= extraarmorPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        extraarmor.text = "当前+" + extraarmorLv;
        extrahealthPrice = extraPropertyPrice[1] * Mathf.RoundToInt(Mathf.Pow(extrahealthLv + 1, 2));
        extrahealthprice.text = extrahealthPrice.ToString();
        extrahealthprice.color = spaceEssence >= extrahealthPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        extrahealth.text = "当前+" + extrahealthLv;
        extramagazinePrice = extraPropertyPrice[2] * Mathf.RoundToInt(Mathf.Pow(extramagazineLv + 1, 2));
        extramagazineprice.text = extramagazinePrice.ToString();
        extramagazineprice.color = spaceEssence >= extramagazinePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        // The magazine level is shown as a percentage, 10 per level, so level 3 shows +30%.
        extramagazine.text = "当前+" + extramagazineLv * 10 + "%";
    }

    public void UpgradeArmor()
    {
        // The click sound plays whether or not the purchase goes through.
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // An equal balance is enough: with exactly 600 and armor at level 0, buying leaves 0.
        if (spaceEssence >= extraarmorPrice)
        {
            spaceEssence -= extraarmorPrice;
            // The new balance and the new level are saved as two separate writes, each right after
            // its field changes.
            ES3.Save<int>("SpaceEssence", spaceEssence);
            ++extraarmorLv;
            ES3.Save<int>("ExtraArmor", extraarmorLv);
            coin.text = spaceEssence.ToString();
            // The next price comes from the new level; buying armor from level 1 to 2 moves the
            // price from 2400 to 5400.
            extraarmorPrice = extraPropertyPrice[0] * Mathf.RoundToInt(Mathf.Pow(extraarmorLv + 1, 2));
            extraarmorprice.text = extraarmorPrice.ToString();
            extraarmor.text = "当前+" + extraarmorLv;

            // All three tints are refreshed, not just armor's, because the lower balance may now
            // fall short of the other two prices.
            extraarmorprice.color = spaceEssence >= extraarmorPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            extrahealthprice.color = spaceEssence >= extrahealthPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            extramagazineprice.color = spaceEssence >= extramagazinePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;

            // Listeners of UpdateCoin receive the new balance.
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            // When the balance is short nothing is changed or saved; the view of type
            // E_FreeSpaceEssence is opened instead.
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    public void UpgradeHealth()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // Same flow as UpgradeArmor, with base price 800 and save key "ExtraHealth"; health at
        // level 1 moves from 3200 to 7200.
        if (spaceEssence >= extrahealthPrice)
        {
            spaceEssence -= extrahealthPrice;
            ES3.Save<int>("SpaceEssence", spaceEssence);
            ++extrahealthLv;
            ES3.Save<int>("ExtraHealth", extrahealthLv);
            coin.text = spaceEssence.ToString();
            extrahealthPrice = extraPropertyPrice[1] * Mathf.RoundToInt(Mathf.Pow(extrahealthLv + 1, 2));
            extrahealthprice.text = extrahealthPrice.ToString();
            extrahealth.text = "当前+" + extrahealthLv;

            extraarmorprice.color = spaceEssence >= extraarmorPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            extrahealthprice.color = spaceEssence >= extrahealthPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            extramagazineprice.color = spaceEssence >= extramagazinePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;

            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }

    public void UpgradeMagazine()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // Same flow again, with base price 400; the level is saved in a different form below.
        if (spaceEssence >= extramagazinePrice)
        {
            spaceEssence -= extramagazinePrice;
            ES3.Save<int>("SpaceEssence", spaceEssence);
            ++extramagazineLv;
            // Stored as a fraction, level times 0.1, so level 2 saves 0.2; OnInit divides by 0.1
            // and rounds to get the level back.
            ES3.Save<float>("ExtraMagazine", extramagazineLv * 0.1f);
            coin.text = spaceEssence.ToString();
            extramagazinePrice = extraPropertyPrice[2] * Mathf.RoundToInt(Mathf.Pow(extramagazineLv + 1, 2));
            extramagazineprice.text = extramagazinePrice.ToString();
            extramagazine.text = "当前+" + extramagazineLv * 10 + "%";

            extraarmorprice.color = spaceEssence >= extraarmorPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            extrahealthprice.color = spaceEssence >= extrahealthPrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            extramagazineprice.color = spaceEssence >= extramagazinePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;

            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }
    }
    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // Base teardown runs first, then the input block is lifted and free movement restored,
        // undoing OnInit.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        ColonyManager.Instance.Player.Controller.FreeMovement = true;
    }
}
