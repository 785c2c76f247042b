using UnityEngine.UI;

using MoreMountains.Tools;

/// <summary>
/// Level selection after the portal: confirm goes on to the next level as the level reward's close
/// does.
/// </summary>
public class PortalLevelSelectView : BaseView
{
    Button confirmbtn;

    private void Awake()
    {
        confirmbtn = this.GetChildComponent<Button>("btns/confirmbtn", false);
        confirmbtn.onClick.AddListener(() =>
        {
            Destroy();
        });
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        MMGameEvent.Trigger("Save");
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        Singleton<LoadingManager>.Get().LoadLoadingScene("scene_game");
    }
}
