/*
 * Gives one key for watching a rewarded video. OnInit blocks input and stops player movement and
 * the current weapon. The Ad callback raises an inventory pick event for one key into the
 * inventory the key item names. DestroyEvent restores input and movement, and no counts are shown.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FreeKeyView : BaseView
{

    private Button adbtn;
    private Button cancelbtn;
    private InventoryItem keyItem;
    private void Awake()
    {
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
        doTweenId = "key";
        // The key item asset is loaded once and passed with every pick event.
        keyItem = Resources.Load<InventoryItem>("Data/data_item_key");
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        LevelManager.Instance.Player.Controller.FreeMovement = false;
        LevelManager.Instance.Player.CharacterHandleWeapon.CurrentWeapon.CaseWeaponStop();
    }

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            // The target inventory is taken from the item's own TargetInventoryName rather than a
            // fixed name; one key per video.
            MMInventoryEvent.Trigger(MMInventoryEventType.Pick, null, keyItem.TargetInventoryName, keyItem, 1, 0);
            GameManager.Instance.AdPlayTimes++;
        });
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        // Closing only lifts the input block and restores free movement after base teardown.
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        LevelManager.Instance.Player.Controller.FreeMovement = true;
    }
}
