/*
 * Portal confirmation dialog. It blocks input and zeroes player movement while open; cancel closes
 * it, and confirm closes it and opens the shop level view at total level 15 or the portal level
 * selection otherwise.
 */
using UnityEngine.UI;

using MoreMountains.Tools;
using MoreMountains.TopDownEngine;


public class PortalView : BaseView
{
    Button cancelbtn;
    Button confirmbtn;

    private void Awake()
    {
        cancelbtn = this.GetChildComponent<Button>("btns/cancelbtn", false);
        cancelbtn.onClick.AddListener(() =>
        {
            Destroy();
        });
        confirmbtn = this.GetChildComponent<Button>("btns/confirmbtn", false);
        confirmbtn.onClick.AddListener(() =>
        {
            NextLevel();
        });

        doTweenId = "subpanel";
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(UnityEngine.Vector2.zero);
    }


    void NextLevel()
    {

        Destroy();

        Singleton<UIManager>.Get().CreateView((MMSingleton<TilemapManager>.Instance.CurrentTotalLevel == 15) ? UI_Type_Enum.E_ShopLevel : UI_Type_Enum.E_PortalLevelSelect);
    }

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        // Releases the input block set in OnInit once teardown actually runs.
        InputManager.InputBlock = false;
    }
}
