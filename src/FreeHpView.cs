/*
 * Sells a full heal for coins, priced by how many times it has been bought, and offers coins for a
 * rewarded video. OnInit stops player control, reads the coin and key counts and sets the price
 * from GameManager.FreeHpUseTimes. AddHp checks the on-screen coin count, tries the heal, and
 * charges only if the heal happens. Ad grants coins the same way FreeCoinView does. Closing
 * restores control, unpauses and sends ShowView.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FreeHpView : BaseView
{
    /// <summary>
    /// Coins granted per reward video.
    /// </summary>
    private int adCoinCount = 100;
    private Text curcoin;
    private Text curkey;
    private Button hpbtn;
    private Text curprice;
    private Button adbtn;
    private Button cancelbtn;
    private Text tips;
    private int coin;
    /// <summary>
    /// Current heal price, (FreeHpUseTimes + 1) * 100.
    /// </summary>
    private int price;
    private InventoryItem coinItem;
    private void Awake()
    {
        curcoin = this.GetChildComponent<Text>("root/coin/value");
        curkey = this.GetChildComponent<Text>("root/key/value");
        hpbtn = this.GetChildComponent<Button>("root/hpbtn");
        hpbtn.onClick.AddListener(() =>
        {
            AddHp();
        });
        curprice = this.GetChildComponent<Text>("value", hpbtn.gameObject);
        adbtn = this.GetChildComponent<Button>("root/adbtn");
        adbtn.onClick.AddListener(() =>
        {
            Ad();
        });
        cancelbtn = this.GetChildComponent<Button>("root/cancelbtn");
        cancelbtn.onClick.AddListener(() =>
        {
            Destroy();
        });
        tips = this.GetChildComponent<Text>("root/tips");
        doTweenId = "freehp";
        coinItem = Resources.Load<InventoryItem>("Data/data_item_coin");
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        LevelManager.Instance.Player.Controller.FreeMovement = false;
        LevelManager.Instance.Player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();

        coin = MMSingleton<LevelManager>.Instance.Player.CharacterInventory.MainInventory.GetQuantity("coin");
        curcoin.text = coin.ToString();
        curkey.text = MMSingleton<LevelManager>.Instance.Player.CharacterInventory.MainInventory.GetQuantity("key").ToString();

        // With 0 past uses the price is 100, with 2 it is 300; the counter lives on GameManager,
        // so the price keeps rising across openings.
        price = (GameManager.Instance.FreeHpUseTimes + 1) * 100;
        curprice.text = price.ToString();
    }

    private void AddHp()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // The check uses the local count, which includes ad rewards added since OnInit.
        if (coin < price)
        {
            tips.text = "金币不足!";
            // The tip text shows through the tween restarted under the id "tips".
            DOTween.Restart("tips");
            return;
        }
        // The heal call's result decides the charge, so a player at full health keeps their coins
        // and sees the full-health tip instead.
        if (LevelManager.Instance.Player.Health.ResetHealthToMaxHealth())
        {
            coin = coin - price;
            curcoin.text = coin.ToString();
            // Coins leave the inventory by the item name "coin" and the price quantity, matching
            // the local deduction above.
            LevelManager.Instance.Player.CharacterInventory.MainInventory.UseItem("coin", price);
            GameManager.Instance.FreeHpUseTimes++;
            // The price is raised for the next use before the view closes; OnInit computes it
            // again on the next opening.
            price = (GameManager.Instance.FreeHpUseTimes + 1) * 100;
            curprice.text = price.ToString();
            Destroy();
        }
        else
        {
            tips.text = "血量已满!";
            DOTween.Restart("tips");
        }
    }

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            // Inventory and display both receive adCoinCount.
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, "MainInventory", coinItem, adCoinCount, 0);
            coin += adCoinCount;
            curcoin.text = coin.ToString();
            GameManager.Instance.AdPlayTimes++;
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIDefine.FxUIGainSth, transform, new Vector3(920, -350), new Vector3(645, 515), 20);
        });
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // Same teardown as FreeCoinView: input, movement, click sound, UnPause and ShowView.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        LevelManager.Instance.Player.Controller.FreeMovement = true;
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }
}
