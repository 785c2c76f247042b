/*
 * Grants 500 SpaceEssence, either once for free or once per rewarded video.
 * GameManager.FreeSpaceEssence picks the path and also sets whether the "get" marker on the ad
 * button is shown. Both paths read the saved balance, save it plus 500 and send UpdateCoin with
 * the new total. While open it only blocks input and leaves player movement alone.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FreeSpaceEssenceView : BaseView
{

    private Button adbtn;
    /// <summary>
    /// "get" child of the ad button; shown while the free grant is still unused.
    /// </summary>
    private GameObject free;
    private Button cancelbtn;
    private void Awake()
    {
        adbtn = this.GetChildComponent<Button>("root/adbtn");
        adbtn.onClick.AddListener(() =>
        {
            Ad();
        });
        free = GetChild("get", adbtn.gameObject);
        cancelbtn = this.GetChildComponent<Button>("root/cancelbtn");
        cancelbtn.onClick.AddListener(() =>
        {
            Destroy();
        });
        doTweenId = "dotween_freespaceessence";
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        InputManager.Instance.SetMovement(Vector2.zero);
        // The marker follows the flag each time the view opens.
        free.SetActive(GameManager.Instance.FreeSpaceEssence);
    }

    private void Ad()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        // The free path clears the flag in GameManager and in save data and hides the marker, so
        // later presses go to the video path.
        if (GameManager.Instance.FreeSpaceEssence)
        {
            // The balance is read from save data at each press rather than cached, so 1200 saved
            // becomes 1700.
            var spaceEssence = ES3.Load<int>("SpaceEssence");
            ES3.Save<int>("SpaceEssence", spaceEssence + 500);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence + 500);
            GameManager.Instance.FreeSpaceEssence = false;
            ES3.Save("FreeSpaceEssence", false);
            free.SetActive(false);
        }
        else
        {
            // The video path grants inside the callback and clears no flag, so it can be repeated.
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
            {
                var spaceEssence = ES3.Load<int>("SpaceEssence");
                ES3.Save<int>("SpaceEssence", spaceEssence + 500);
                Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence + 500);
                Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIDefine.FxUIGainSth, transform, new Vector3(0, -260), new Vector3(900, 535), 20);
            });
        }
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        // Only the input block is lifted, matching what OnInit set.
        InputManager.InputBlock = false;
    }

}
