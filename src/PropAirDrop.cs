/*
 * Runs an airdrop stand that sells three weapons for coins. Start draws three distinct weapon ids
 * from rows of weaponIndex chosen by level, loads each through WeaponManager and fills the
 * parallel slot arrays with icon, price, quality, damage and fire rate. While the player is inside
 * the trigger, Update raises the nearest slot and opens its info panel. A PickUp game event buys
 * that slot by spending coins and sending the weapon in an MMInventoryEvent.
 */
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.InventoryEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using TMPro;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class PropAirDrop : MonoBehaviour, MMEventListener<MMGameEvent>
{
    /// <summary>
    /// These are parallel per-slot arrays: index i in each one belongs to the same offer. Each
    /// needs at least three entries, because Initialization fills slots 0 to 2.
    /// </summary>
    public Transform[] itemRoot;

    public SpriteRenderer[] itemImage;

    public TextMeshPro[] itemPrice;

    public GameObject[] itemInfoRoot;

    public DOTweenAnimation[] itemInfoDotween;

    public TextMeshPro[] itemQuality;

    public TextMeshPro[] itemAtk;

    public TextMeshPro[] itemAtkSpd;

    private InventoryWeapon[] weapons = new InventoryWeapon[3];

    private int[] price = new int[3];

    private int index = -1;

    private int lastIndex = -1;

    /// <summary>
    /// Holds weapon ids passed to WeaponManager.GetWeaponData, grouped in fourteen rows, with the
    /// last row holding a single id.
    /// </summary>
    private int [][] weaponIndex = new int[][] 
    { 
        new int[]{2,31,26},
        new int[]{3,21,6},
        new int[]{32,41,4},
        new int[]{11,16,7},
        new int[]{36,12,22},
        new int[]{17,46,5},
        new int[]{8,13,33},
        new int[]{37,47,14},
        new int[]{23,9,42},
        new int[]{18,34,27},
        new int[]{43,28,24},
        new int[]{38,48,29},
        new int[]{44,19,39},
        new int[]{49}
    };

    private List<int> curWeaponIndex = new List<int>();

    private Transform target;

    private Character character;

    private CharacterInventory characterInventory;

    private bool isActive;

    private float priceRate;

    private void Start()
    {
        Initialization();
    }

    private void Update()
    {
        if (isActive)
        {
            // A minimum of 0 stands for "none yet", so the first slot always seeds it. Sold slots
            // stay in this test. Distances of 3.2, 1.5 and 2.0 select slot 1.
            var minDistance = 0f;
            for (var i = 0; i < itemRoot.Length; i++)
            {
                var distance = Vector2.Distance(itemRoot[i].position, target.position);
                if (minDistance == 0 || minDistance > distance)
                {
                    minDistance = distance;
                    index = i;
                }
            }

            if (lastIndex != -1)
            {
                // When the nearest slot changes, the new icon rises to local Y 1 and its info
                // panel opens, while the old icon sinks to 0.5 and its panel closes.
                if (lastIndex != index)
                {
                    itemImage[index].transform.DOLocalMoveY(1, 0.25f);
                    itemImage[lastIndex].transform.DOLocalMoveY(0.5f, 0.25f);

                    itemInfoRoot[index].SetActive(true);
                    itemInfoDotween[index].DOPlayForward();

                    itemInfoRoot[lastIndex].SetActive(false);
                    itemInfoDotween[lastIndex].DOPlayBackwards();
                }
            }
            else
            {
                itemImage[index].transform.DOLocalMoveY(1, 0.25f);
                itemInfoRoot[index].SetActive(true);
                itemInfoDotween[index].DOPlayForward();
            }

            lastIndex = index;
        }
        else
        {
            // After the player leaves, the raised slot is lowered once and both indices reset, so
            // the next entry starts in the first-frame branch.
            if (index != -1)
            {
                itemImage[index].transform.DOLocalMoveY(0.5f, 0.25f);

                itemInfoRoot[index].SetActive(false);
                itemInfoDotween[index].DOPlayBackwards();

                index = -1;
                lastIndex = -1;
            }
        }
    }

    public void Initialization()
    {
        // Level 1 pools rows 0 and 1 (6 ids), and levels 14 and 15 pool rows 9 to 13 (13 ids). Any
        // other level L pools rows L-2 to L, so level 5 pools rows 3, 4 and 5. That last branch
        // stays inside the table only for levels 2 to 13.
        var curLevel = TilemapManager.Instance.CurrentTotalLevel;

        priceRate = 1;

        List<int> temp = new List<int>();

        if(curLevel == 1)
        {
            temp.AddRange(weaponIndex[0]);
            temp.AddRange(weaponIndex[1]);
        }
        else if(curLevel == 14 || curLevel == 15)
        {
            temp.AddRange(weaponIndex[9]);
            temp.AddRange(weaponIndex[10]);
            temp.AddRange(weaponIndex[11]);
            temp.AddRange(weaponIndex[12]);
            temp.AddRange(weaponIndex[13]);
        }
        else
        {
            temp.AddRange(weaponIndex[curLevel-2]);
            temp.AddRange(weaponIndex[curLevel-1]);
            temp.AddRange(weaponIndex[curLevel]);
        }

        // Each pick is removed from temp, so the three ids differ. Because curWeaponIndex is only
        // appended to, a repeat call skips this loop and reloads the first draw.
        while(curWeaponIndex.Count < 3)
        {
            var randomIndex = temp[Random.Range(0, temp.Count)];

            curWeaponIndex.Add(randomIndex);
            temp.Remove(randomIndex);
        }

        character = LevelManager.Instance.Player;
        target = character.transform;
        characterInventory = character.CharacterInventory;

        for(var i = 0; i < curWeaponIndex.Count; i++)
        {
            weapons[i] = WeaponManager.GetWeaponData(curWeaponIndex[i]);

            itemImage[i].sprite = weapons[i].Icon;
            price[i] = Mathf.RoundToInt(weapons[i].Price * priceRate);
            itemPrice[i].text = price[i].ToString();

            itemQuality[i].text = UIConstants.Text_Item_Quality[weapons[i].Quality-1];
            itemQuality[i].color = UIConstants.Color_AirDrop_Item_Quality[weapons[i].Quality-1];

            itemAtk[i].text = weapons[i].Damage.ToString();
            itemAtkSpd[i].text = weapons[i].FireRate+"秒";
        }
    }

    private void BuyItem()
    {
        if (!itemRoot[index].gameObject.activeSelf)
        {
            return;
        }

        // Coins are checked and spent under the item name "coin". The slot is hidden, and then the
        // weapon is sent with quantity 1 to its own TargetInventoryName.
        if (characterInventory.MainInventory.GetQuantity("coin") >= price[index])
        {
            characterInventory.MainInventory.UseItem("coin", price[index]);

            itemRoot[index].gameObject.SetActive(false);
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, weapons[index].TargetInventoryName, weapons[index], 1, 0);
        }
        else
        {
            // When coins fall short, this plays a click, opens the free-coin view, pauses the game
            // and sends HideView, which each registered view action passes to its active view.
            MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeCoin);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);

            Singleton<UINotify>.Get().SendNotification(UIEvent.HideView);
        }
    }

    protected void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            isActive = true;
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePickUpButton, true);
        }
    }

    protected void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            isActive = false;
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdatePickUpButton, false);
        }
    }

    public void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            // PickUp buys only while the player is inside this trigger, and it buys the nearest
            // slot.
            case "PickUp":
                if (isActive)
                {
                    BuyItem();
                }
                break;
        }
    }

    protected void OnEnable()
    {
        this.MMEventStartListening();
    }

    protected void OnDisable()
    {
        this.MMEventStopListening();
    }
}
