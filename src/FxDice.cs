/*
 * Rolls two six-sided dice for the owner when spawned and follows the owner while shown. The rolls
 * are displayed by setting the start frames of the particle texture sheets. A "lucky" child is
 * switched on for doubles. Rewards are paid in OnHide: 2 health when the sum is at least 7, and 20
 * coins through an inventory pick event for doubles.
 */
using UnityEngine;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;

/// <summary>
/// 玩家的骰子
/// </summary>
public class FxDice : FxBase
{
    ParticleSystem.TextureSheetAnimationModule[] DiceTextureSheetAnimationModule;
    ParticleSystem.TextureSheetAnimationModule FinalResultTextureSheetAnimationModule;
    GameObject Lucky;
    InventoryItem CoinItem;
    Transform root;
    Character owner;

    /// <summary>
    /// 左侧骰子值
    /// </summary>
    public int leftDice;
    /// <summary>
    /// 右侧骰子值
    /// </summary>
    public int rightDice;

    public override void Awake()
    {
        // Slot 0 drives the left die, slot 1 the right.
        DiceTextureSheetAnimationModule = new ParticleSystem.TextureSheetAnimationModule[2];

        ParticleSystem tmpPS = transform.Find("dice_result_left").GetComponent<ParticleSystem>();
        DiceTextureSheetAnimationModule[0] = tmpPS.textureSheetAnimation;
        tmpPS = transform.Find("dice_result_right").GetComponent<ParticleSystem>();
        DiceTextureSheetAnimationModule[1] = tmpPS.textureSheetAnimation;
        tmpPS = transform.Find("finalresult").GetComponent<ParticleSystem>();
        FinalResultTextureSheetAnimationModule = tmpPS.textureSheetAnimation;
        Lucky = transform.Find("lucky").gameObject;

        // Loaded once and reused for every coin reward.
        CoinItem = Resources.Load<InventoryItem>("Data/data_item_coin");
    }

    public override void OnSpawn(params object[] param)
    {
        lifeTimer = lifeTime;
        owner = (Character)param[0];
        root = owner.transform;
        transform.position = root.position;
        transform.AddChild_ClearNothing(Singleton<FxManager>.Get().fxRoot);
        // The integer overload excludes 7, so each die is 1 to 6.
        leftDice = Random.Range(1, 7);
        rightDice = Random.Range(1, 7);
        // A roll of 3 gives 0.5, picking the matching face from the sheet.
        DiceTextureSheetAnimationModule[0].startFrameMultiplier = leftDice / 6f;
        DiceTextureSheetAnimationModule[1].startFrameMultiplier = rightDice / 6f;
        // Sums 2 to 12 map to 1/11 through 11/11; 3 + 4 gives 6/11.
        FinalResultTextureSheetAnimationModule.startFrameMultiplier = (leftDice + rightDice - 1) / 11f;
        Lucky.SetActive(leftDice == rightDice);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (root)
        {
            transform.position = root.position;
        }
    }

    public override void OnHide(bool isDespawnToPool = true)
    {
        base.OnHide(isDespawnToPool);
        // Rewards are decided here, so they arrive when the effect hides, not when the dice are
        // rolled.
        if (leftDice + rightDice >= 7)
        {
            owner.Health.AddHealth(2);
        }

        if (leftDice == rightDice)
        {
            // Adds 20 of the coin item to "MainInventory".
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, "MainInventory", CoinItem, 20, 0);
        }
    }
}
