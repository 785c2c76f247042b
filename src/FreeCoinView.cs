/*
 * Shows the player's coin and key counts from the main inventory and offers coins for watching a
 * rewarded video. OnInit stops player control and reads both counts. Ad asks the ad manager to
 * play the video, and its completion callback adds coins to the inventory through an inventory
 * pick event while keeping the on-screen count in step. DestroyEvent gives control back, unpauses
 * the engine and sends ShowView.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FreeCoinView : BaseView
{
    /// <summary>
    /// Amount passed with the inventory pick event and added to the local display.
    /// </summary>
    private int adCoinCount = 100;
    private Text curcoin;
    private Text curkey;
    private Button adbtn;
    private Button cancelbtn;
    /// <summary>
    /// Displayed coin count: read from the inventory once in OnInit, then increased locally after
    /// each reward rather than read again.
    /// </summary>
    private int coin;
    private InventoryItem coinItem;
    private void Awake()
    {
        curcoin = this.GetChildComponent<Text>("root/coin/value");
        curkey = this.GetChildComponent<Text>("root/key/value");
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
        doTweenId = "freecoin";
        // The coin item asset is loaded once and used as the item of each pick event.
        coinItem = Resources.Load<InventoryItem>("Data/data_item_coin");
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        LevelManager.Instance.Player.Controller.FreeMovement = false;
        // The current weapon is stopped along with movement while the dialog is up.
        LevelManager.Instance.Player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();

        coin = MMSingleton<LevelManager>.Instance.Player.CharacterInventory.MainInventory.GetQuantity("coin");
        curcoin.text = coin.ToString();
        curkey.text = MMSingleton<LevelManager>.Instance.Player.CharacterInventory.MainInventory.GetQuantity("key").ToString();
    }

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            // All reward work sits in this callback, so nothing is granted unless the ad manager
            // invokes it.
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, "MainInventory", coinItem, adCoinCount, 0);
            coin+= adCoinCount;
            curcoin.text = coin.ToString();
            // Counts played reward videos on GameManager.
            GameManager.Instance.AdPlayTimes++;
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIDefine.FxUIGainSth, transform, new Vector3(300, -225), new Vector3(645, 515), 20);
        });
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        LevelManager.Instance.Player.Controller.FreeMovement = true;
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // After base teardown and restoring input, closing also triggers UnPause and sends
        // ShowView.
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause);
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
    }
}
