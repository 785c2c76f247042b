/*
 * Offers a three-slot artifact reward: the player buys one artifact with coins, watches an ad for
 * more coins, or declines for a small payout. OnInit freezes and protects the player, fills the
 * slots with distinct artifacts and selects the first; Select tracks the highlighted slot, and
 * Confirm charges for it and grants it. The coin field copies the inventory count once and is then
 * kept in step by hand. OnClose undoes the freeze, unlocks the doors and removes the cards.
 */
using DG.Tweening;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomRewardView : BaseView
{
    /// <summary>
    /// Awake fills these per grid child, so the grid needs at most three children.
    /// </summary>
    private GameObject[] select=new GameObject[3];
    private Text[] itemPrice=new Text[3];
    private Transform grid;
    private Button selectbtn;
    private Text curPrice;
    private Button adbtn;
    private Button cancelbtn;
    private Text curcoin;
    /// <summary>
    /// Highlighted slot; -1 means nothing is selected, and Confirm then does nothing.
    /// </summary>
    private int index=-1;
    /// <summary>
    /// Slot offered at no cost this visit, or -1 when there is none.
    /// </summary>
    private int freeIndex=-1;

    private List<ArtifactData> artifacts = new List<ArtifactData>() {null,null,null };
    private List<int> usedWeaponIndex = new List<int>();
    private int coinCount = 10;
    private int adCoinCount = 100;
    private int coin;
    private InventoryItem coinItem;
    private Character player;
    private float discount;
    private string coinnotenough= "roomreward_coinnotenough";
    private List<CardView> cardViews=new List<CardView>();
    private void Awake()
    {
        GameObject bottom = GetChild("bottom",true);
        grid = GetChild("grid", bottom, true).transform;
        for (int i = 0; i < grid.childCount; i++)
        {
            select[i] = GetChild("select", grid.GetChild(i), true);
            itemPrice[i] = GetChildComponent<Text>("num", grid.GetChild(i), true);
        }
        selectbtn = GetChildComponent<Button>("selectbtn", bottom, true);
        selectbtn.onClick.AddListener(()=> { Confirm(); });
        curPrice = GetChildComponent<Text>("value", selectbtn.gameObject, true);
        adbtn = GetChildComponent<Button>("adbtn", bottom, true);
        adbtn.onClick.AddListener(()=> { Ad(); });
        cancelbtn = GetChildComponent<Button>("cancelbtn", bottom, true);
        // Declining still grants coinCount coins through an inventory Pick event before the view
        // closes.
        cancelbtn.onClick.AddListener(()=> { MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, "MainInventory", coinItem, coinCount, 0); Destroy(true); });
        curcoin = GetChildComponent<Text>("bottom/coin/coinvalue", false);
        doTweenId = "roomreward";
        coinItem = Resources.Load<InventoryItem>("Data/data_item_coin");
    }

    protected override void OnInit()
    {
        base.OnInit();

        player = LevelManager.Instance.Player;
        // The player stays invulnerable while the view is open; OnClose sets the state back to
        // Normal.
        player.ConditionState.ChangeState(CharacterStates.CharacterConditions.Invulnerable);
        // Local copy of the coin count; it is never re-read, so Confirm and the ad reward mirror
        // each change by hand.
        coin = player.CharacterInventory.MainInventory.GetQuantity("coin");

        // A ShopDiscount of 0 is treated as 1, so an unset discount charges full price rather than
        // nothing; with 0.8, a 50-coin artifact costs 40.
        discount = player.CharacterArtifact.ShopDiscount == 0 ? 1 : player.CharacterArtifact.ShopDiscount;
        // Reset so the Select(0) at the end is not skipped by its same-index check.
        index = -1;
        artifacts = new List<ArtifactData>() { null, null, null };
        usedWeaponIndex.Clear();
        cardViews.Clear();
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);//控制停下
        player.Controller.FreeMovement = false;//不允许移动
        player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
        List<int> dexIndex = new List<int>();
        // A free slot is rolled only when the perk is held and a 0–1 roll falls under its ratio;
        // the integer Range excludes its upper bound, so the slot is 0 to childCount-1.
        freeIndex = (player.CharacterArtifact.FreeArtifactReward && Random.Range(0f, 1f) < player.CharacterArtifact.FreeArtifactRewardRatio) ? Random.Range(0, grid.childCount) : -1;
        for (int i = 0; i < grid.childCount; i++)
        {
            select[i].SetActive(false);
            int artifactIndex = 0;
            int rand = 0;
            // Redraws until rand is new this round, its entry is unlocked, and the entry at its
            // ArtifactLv level is not already held; rand 5 at level 2 maps to 111 + 5 = 116.
            do
            {
                rand = Random.Range(0, 111);
                artifactIndex = 111 * (ArtifactObserver.ArtifactLv[rand] - 1) + rand;
            } while (dexIndex.Contains(rand) || !ArtifactObserver.ArtifactsList[rand].UnlockedStatus || ArtifactManager.Instance.Content.Contains(ArtifactObserver.ArtifactsList[artifactIndex].data));
            dexIndex.Add(rand);
            artifacts[i] = ArtifactObserver.ArtifactsList[artifactIndex].data;
            int temp = i;
            cardViews.Add(Singleton<UIManager>.Get().CreateView<CardView>(UI_Type_Enum.E_Card));
            cardViews[i].UpdateIcon(AnchorPresets.MiddleCenter, artifacts[i], true, () => { Select(temp); }, false);
            cardViews[i].transform.SetParent(grid.GetChild(i));
            cardViews[i].transform.localPosition = Vector3.zero;
            cardViews[i].transform.localEulerAngles = Vector3.zero;
            cardViews[i].transform.localScale = Vector3.one;
            // The free slot shows a label instead of a number; the others show the rounded
            // discounted price, the same figure Confirm charges.
            itemPrice[i].text = i == freeIndex ? "免费" : Mathf.RoundToInt(artifacts[i].Price * this.discount).ToString();
        }

        curcoin.text = coin.ToString();
        Select(0);
    }
    private void Select(int index)
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Clicking the already selected slot plays the sound but changes nothing.
        if (this.index == index) return;
        this.index = index;
        for (int i = 0; i < select.Length; i++)
        {
            select[i].SetActive(i == this.index);
            // The chosen slot's container is enlarged by 5% and every other container is reset to
            // normal size.
            select[i].transform.parent.localScale = i == this.index ? Vector3.one * 1.05f : Vector3.one;
        }
        curPrice.text = itemPrice[index].text;
    }
    private void Confirm()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        if (index == -1) return;
        // Recomputed the same way as the slot text, with the free slot costing 0.
        int price = index == freeIndex ? 0 : Mathf.RoundToInt(artifacts[index].Price * discount);
        if (coin < price)
        {
            DOTween.Restart(coinnotenough);
            return;
        }
        coin -= price;
        curcoin.text = coin.ToString();
        player.CharacterInventory.MainInventory.UseItem("coin", price);
        MMArtifactEvent.Trigger(MMArtifactEventType.Use, artifacts[index]);
        artifacts[index].Pick();//获得该物品
        Destroy(true);
    }

    private void Ad()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
        // Everything inside runs only when AdManager invokes this callback.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() => {
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick,null, "MainInventory", coinItem, adCoinCount, 0);
            // The displayed count gains the same adCoinCount as the inventory.
            coin += adCoinCount;
            curcoin.text = coin.ToString();
            MMPersistentSingleton<GameManager>.Instance.AdPlayTimes++;
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIDefine.FxUIGainSth, new object[]{transform,new Vector3(1050,-280), new Vector3(-1200, -320), 20});
        });
    }
    public override void OnClose()
    {
        InputManager.InputBlock = false;
        player.Controller.FreeMovement = true;
        player.ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        MMGameEvent.Trigger("UnlockDoors");
        Singleton<UINotify>.Get().SendNotification(UIEvent.ArtifactRewardChestAnimation,new object[] { MMPersistentSingleton<GameManager>.Instance.ArtifactRewardCounter});
        Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
        // Cards are destroyed from last to first, then the list is emptied so the next OnInit
        // starts clean.
        for (int i = cardViews.Count-1; i >=0; i--)
        {
            cardViews[i].Destroy(true);
        }
        cardViews.Clear();
        for (int i = 0; i < select.Length; i++)
        {
            select[i].SetActive(false);
        }
    }
}
