/*
 * Runs a shop stand that sells four consumables for coins. Initialization picks four distinct
 * kinds out of six, spawns a pooled prefab for each slot, hides it and shows its icon and price.
 * Initialization must run before the player enters, because Update and BuyItem depend on what it
 * sets. While the player is inside the trigger, Update raises the nearest slot's icon, and a
 * PickUp game event buys that slot and reveals its hidden item.
 */
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.InventoryEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using TMPro;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class PropShop : MonoBehaviour, MMEventListener<MMGameEvent>
{
    /// <summary>
    /// These are per-slot arrays matched by index with item and price. Each needs at least four
    /// entries, because Initialization fills slots 0 to 3.
    /// </summary>
    public Transform[] itemRoot;

    public SpriteRenderer[] itemImage;

    public TextMeshPro[] itemPrice;

    public MMFeedbacks ActivationFeedback;

    private Transform[] item = new Transform[4];

    private int[] price = new int[4];

    private Animator animator;

    private int index = -1;

    private int lastIndex = -1;

    private Transform target;

    private Character character;

    private CharacterInventory characterInventory;

    private bool isActive;

    private float priceRate;

    /// <summary>
    /// priceRate defaults to 0, so Start has to run before Initialization. Otherwise every price
    /// becomes round(price × 0), which is 0.
    /// </summary>
    private void Start()
    {
        animator = GetComponent<Animator>();
        ActivationFeedback?.Initialization();

        priceRate = 1;
    }

    private void Update()
    {
        if (isActive)
        {
            // This is the same nearest-slot search as in PropAirDrop: 0 means no minimum yet.
            // Distances of 2.0, 0.8, 1.4 and 3.0 select slot 1.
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
                // Only a change of nearest slot animates: the new icon rises to local Y 1 and the
                // old one sinks to 0.5, each over 0.25 seconds.
                if (lastIndex != index)
                {
                    itemImage[index].transform.DOLocalMoveY(1, 0.25f);
                    itemImage[lastIndex].transform.DOLocalMoveY(0.5f, 0.25f);
                }
            }
            else
            {
                itemImage[index].transform.DOLocalMoveY(1, 0.25f);
            }

            lastIndex = index;
        }
        else
        {
            // Leaving the trigger lowers the raised icon once and resets both indices, so the next
            // visit starts again from the first-frame branch.
            if (index != -1)
            {
                itemImage[index].transform.DOLocalMoveY(0.5f, 0.25f);
                index = -1;
                lastIndex = -1;
            }
        }
    }

    public void Initialization()
    {
        character = LevelManager.Instance.Player;
        target = character.transform;
        characterInventory = character.CharacterInventory;

        ActivationFeedback?.PlayFeedbacks();

        // Draws four of the six kinds without replacement, leaving two kinds out. For example,
        // temp [5, 0, 3, 2] stocks a key, the first aid, the first ammo and armor in slots 0 to 3.
        var indexs = new List<int>() { 0, 1, 2, 3, 4, 5 };
        var temp = new List<int>();
        while (temp.Count < 4)
        {
            var randomIndex = indexs[UnityEngine.Random.Range(0, indexs.Count)];
            temp.Add(randomIndex);
            indexs.Remove(randomIndex);
        }
        for(var i=0; i<temp.Count; i++)
        {
            switch (temp[i])
            {
                // Base prices by kind are the GameConstants Price_* values, each scaled by
                // priceRate and rounded.
                case 0:
                    item[i] = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.AidPrefabs[0], itemRoot[i]);
                    itemImage[i].sprite = item[i].GetComponent<ItemPicker>().Item.Icon;
                    price[i] = Mathf.RoundToInt(GameConstants.Price_Aid_01 * priceRate);
                    break;
                case 1:
                    item[i] = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.AidPrefabs[1], itemRoot[i]);
                    itemImage[i].sprite = item[i].GetComponent<ItemPicker>().Item.Icon;
                    price[i] = Mathf.RoundToInt(GameConstants.Price_Aid_02 * priceRate);
                    break;
                case 2:
                    item[i] = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.ArmorPrefab, itemRoot[i]);
                    itemImage[i].sprite = item[i].GetComponent<ItemPicker>().Item.Icon;
                    price[i] = Mathf.RoundToInt(GameConstants.Price_Armor * priceRate);
                    break;
                case 3:
                    item[i] = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.AmmoPrefab[0], itemRoot[i]);
                    itemImage[i].sprite = item[i].GetComponent<ItemPicker>().Item.Icon;
                    price[i] = Mathf.RoundToInt(GameConstants.Price_Ammo * priceRate);
                    break;
                // Kinds 3 and 4 are different ammo prefabs sold at the same Price_Ammo.
                case 4:
                    item[i] = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.AmmoPrefab[1], itemRoot[i]);
                    itemImage[i].sprite = item[i].GetComponent<ItemPicker>().Item.Icon;
                    price[i] = Mathf.RoundToInt(GameConstants.Price_Ammo * priceRate);
                    break;
                case 5:
                    item[i] = LevelManager.Instance.GamePool.Spawn(LevelManager.Instance.KeyPrefab, itemRoot[i]);
                    itemImage[i].sprite = item[i].GetComponent<ItemPicker>().Item.Icon;
                    price[i] = Mathf.RoundToInt(GameConstants.Price_Key * priceRate);
                    break;
            }

            // The spawned item stays inactive until it is bought, so only its slot icon and price
            // are visible.
            item[i].gameObject.SetActive(false);
            itemPrice[i].text = price[i].ToString();
        }
    }

    private void BuyItem()
    {
        // A sold slot is inactive, so a further PickUp aimed at it does nothing.
        if (!itemRoot[index].gameObject.activeSelf)
            return;

        if (characterInventory.MainInventory.GetQuantity("coin") >= price[index])
        {
            characterInventory.MainInventory.UseItem("coin", price[index]);

            itemRoot[index].gameObject.SetActive(false);
            // The offset is set before SetParent(null), which keeps the world position, so the
            // -2.5 is measured in the current parent's space. Setting it after detaching would
            // place the item at world Y -2.5 instead.
            item[index].transform.localPosition = Vector3.up * -2.5f;
            item[index].transform.SetParent(null);
            item[index].gameObject.SetActive(true);
        }
        else
        {
            // When coins fall short, this follows the same flow as PropAirDrop: a click sound, the
            // free-coin view, a pause, and HideView sent to the active views.
            MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click);
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeCoin);
            TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause);

            Singleton<UINotify>.Get().SendNotification(UIEvent.HideView);
        }
    }

    protected void OnAnimationFinished()
    {
        // Turns the Animator component off so that it stops evaluating its states.
        animator.enabled = false;
    }

    protected void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            // The colony, in-run and guide view actions all register UpdatePickUpButton and pass
            // it on to whichever of their views is active.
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
