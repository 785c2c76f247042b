/*
 * Lets the player pick a difficulty and a chapter, then starts the game scene. The two difficulty
 * cards show the selection by alpha, and the second card is gated by the HardModeUnlcok save. The
 * two chapter pages slide 1200 units per arrow click. Confirming records the mode and loads
 * scene_game. Player control is locked while the view is open and released in DestroyEvent, unless
 * a game is starting.
 */
using DG.Tweening;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ModeView : BaseView
{
    /// <summary>
    /// Difficulty cards: the selected one has alpha 1 and the other has 0.3.
    /// </summary>
    CanvasGroup[] modegroups = new CanvasGroup[2];
    private Button[] modebtns = new Button[2];
    private GameObject hardmodelock;
    private Transform chapterroot;
    private Button[] arrowbtns = new Button[2];
    private Button cancelbtn;
    private Button confirmbtn;
    private int difficultyIndex = -1;
    private int chapterIndex = -1;
    /// <summary>
    /// Set during the 0.25 s chapter slide, so repeated arrow clicks are ignored until
    /// OnChapterSelected runs.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// Set by StartGame so DestroyEvent leaves player movement locked while the game scene loads.
    /// </summary>
    private bool startGame;

    #region 生命周期

    private void Awake()
    {
        var trans = GetChild("root");
        //难度
        var difficultyroot = GetChild("difficulty", trans, true).transform;
        for (int i = 0; i < difficultyroot.childCount; i++)
        {
            modegroups[i] = difficultyroot.GetChild(i).GetComponent<CanvasGroup>();
            var temp = i;
            modebtns[i] = difficultyroot.GetChild(i).GetComponent<Button>();
            modebtns[i].onClick.AddListener(() =>
            {
                SelectDifficulty(temp);
            });
        }

        hardmodelock = modebtns[1].transform.Find("lock").gameObject;

        //选关
        chapterroot = GetChild("root/chapterroot/chapters").transform;
        var arrowroot = GetChild("arrow", trans, true).transform;
        for (int i = 0; i < arrowroot.childCount; i++)
        {
            // Arrow child 0 steps back (-1), and any other arrow steps forward (+1).
            var direction = i == 0 ? -1 : 1;
            arrowbtns[i] = arrowroot.GetChild(i).GetComponent<Button>();
            arrowbtns[i].onClick.AddListener(() =>
            {
                SelectChapter(direction);
            });
        }

        cancelbtn = GetChildComponent<Button>("cancelbtn", trans.gameObject, true);
        cancelbtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        confirmbtn = GetChildComponent<Button>("btns/confirmbtn");
        confirmbtn.onClick.AddListener(() =>
        {
            StartGame();
        });

        doTweenId = "modepanel";
    }

    protected override void OnInit()
    {
        base.OnInit();
        InputManager.InputBlock = true;
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);
        MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = false;

        // Kills a slide left running from the previous open before snapping the pages back to
        // chapter 0.
        chapterroot.DOKill();
        isMoving = false;
        startGame = false;
        difficultyIndex = 0;
        modegroups[0].alpha = 1;
        modegroups[1].alpha = 0.3f;
        chapterIndex = 0;
        chapterroot.localPosition = Vector2.zero;
        arrowbtns[0].gameObject.SetActive(false);
        arrowbtns[1].gameObject.SetActive(true);

        hardmodelock.SetActive(!ES3.Load<bool>("HardModeUnlcok"));
    }

    #endregion


    #region 按钮

    private void SelectDifficulty(int index)
    {
        if (difficultyIndex == index)
        {
            return;
        }

        // Index 1 is ignored unless HardModeUnlcok is saved as true.
        if (index == 1 && !ES3.Load<bool>("HardModeUnlcok"))
        {
            //hard
            return;
        }

        if (difficultyIndex != -1)
        {
            modegroups[difficultyIndex].alpha = 0.3f;
        }

        difficultyIndex = index;
        modegroups[difficultyIndex].alpha = 1f;
    }

    private void SelectChapter(int direction)
    {
        if (isMoving)
        {
            return;
        }

        // Only chapter indexes 0 and 1 exist, so steps past either end are ignored.
        if (chapterIndex == 0 && direction == -1 || chapterIndex == 1 && direction == 1)
        {
            return;
        }

        isMoving = true;
        chapterIndex += direction;
        // Pages move opposite to the step: stepping forward from chapter 0 shifts the root x by
        // -1200.
        chapterroot.DOLocalMoveX(chapterroot.localPosition.x + -1200 * direction, 0.25f).SetEase(Ease.Linear)
            .OnComplete(OnChapterSelected);
    }

    private void OnChapterSelected()
    {
        isMoving = false;
        // On chapter 1 only the back arrow shows, and on chapter 0 only the forward arrow shows.
        arrowbtns[0].gameObject.SetActive(chapterIndex == 1);
        arrowbtns[1].gameObject.SetActive(!(chapterIndex == 1));
    }

    private void StartGame()
    {
        // Only chapter 0 starts a game; confirming on chapter 1 does nothing.
        if (chapterIndex == 1)
        {
            return;
        }

        startGame = true;
        MMGameEvent.Trigger("Save");
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        // The difficulty index is cast directly to GameDifficulty and also saved as GameMode.
        GameManager.Instance.GameDifficulty = (GameDifficulty)difficultyIndex;
        ES3.Save("GameMode", difficultyIndex);
        GameManager.IsGaming = true;
        CameraPostSettings.LastEasyModeProfileIndex = -1;
        CameraPostSettings.LastHardModeProfileIndex = -1;
        Singleton<LoadingManager>.Get().LoadLoadingScene("scene_game", null);
        Destroy();
    }

    #endregion

    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        if (!startGame)
        {
            MMSingleton<ColonyManager>.Instance.Player.Controller.FreeMovement = true;
        }
    }
}
