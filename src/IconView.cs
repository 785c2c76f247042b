/*
 * Shows one artifact or loot icon. Holding it longer than pressedTime, measured in unscaled
 * seconds, opens a CardView with the item's details next to the pointer. UpdateIcon records which
 * kind of item it is and its number. The NovaButton press callbacks use these to build the card
 * during a hold and destroy it on release.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using MoreMountains.InventoryEngine;

public class IconView : BaseView
{
    private Image icon;
    private NovaButton button;
    private Text count;

    private IconType iconType = IconType.IconType_Nothing;
    private int index;

    private CardView cardView;
    private RectTransform parent;

    private float pressedTimer = 0;
    private float pressedTime = 0.25f;

    private void Awake()
    {
        icon = GetChildComponent<Image>("icon", true);
        button = GetChildComponent<NovaButton>("bg", true);
        button.onPointDown = () => OnPressedDown();
        button.onPointPressed = () => OnPressed();
        button.onPointUp = () => OnPressedUp();
        count = GetChildComponent<Text>("count", true);
    }

    public void UpdateIcon(ArtifactData artifactData, RectTransform parent)
    {
        iconType = IconType.IconType_Artifact;
        // The artifact number is the ItemID, later read as ArtifactsList[index - 1], so ItemID 1
        // maps to the first entry.
        index = artifactData.ItemID;

        icon.sprite = artifactData.Icon;
        count.text = "";
        this.parent = parent;
    }
    public void UpdateIcon(InventoryItem lootData, int count, RectTransform parent)
    {
        iconType = IconType.IconType_Loot;
        // Uses the third underscore-separated part of the ItemID, so "a_b_12" gives 12. An ID with
        // fewer parts, or with a non-number there, throws.
        index = int.Parse(lootData.ItemID.Split('_')[2]);

        icon.sprite = lootData.Icon;
        this.count.text = "x" + count;
        this.parent = parent;
    }

    private void OnPressedDown()
    {
        // Clears any card left from an earlier press before timing the new one.
        OnPressedUp();

        pressedTimer = Time.unscaledTime;
    }
    private void OnPressed()
    {
        if (cardView == null)
        {
            // Unscaled time keeps the hold timer running while the time scale is paused. Once
            // cardView exists, no second card is made during the same hold.
            if (Time.unscaledTime - pressedTimer > pressedTime)
            {
                cardView = Singleton<UIManager>.Get().CreateView<CardView>(UI_Type_Enum.E_Card);
                switch (iconType)
                {
                    case IconType.IconType_Artifact:
                        cardView.UpdateIcon(AnchorPresets.MiddleCenter, ArtifactObserver.ArtifactsList[index - 1].data, false, null, false);
                        break;
                    case IconType.IconType_Loot:
                        cardView.UpdateIcon(AnchorPresets.MiddleCenter, LootManager.GetLootData(index), false, null, false);
                        break;
                }
                cardView.transform.AddChild_ClearAll(parent, true);
                // Converts the pointer's screen position into parent's local space through the UI
                // camera, then adds the fixed card offset.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, Input.mousePosition, Singleton<UIManager>.Get().UICamera, out Vector2 pos);
                cardView.transform.localPosition = pos + UIConstants.UI_Card_Offset;
            }
        }
    }
    private void OnPressedUp()
    {
        if (cardView)
        {
            cardView.Destroy(true);
        }
        cardView = null;
    }
}
