/*
 * Title screen with story, new-game and continue buttons, each of which closes the view and loads
 * another scene through the loading scene. The continue button is shown and wired only when
 * SavedData is set, and its label shows the saved world and level.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class LogoView : BaseView
{
    private Button storybtn;
    private Button startbtn;
    private Button loadbtn;

    private Text level;

    private void Awake()
    {
        storybtn = this.GetChildComponent<Button>("story", true);
        storybtn.onClick.AddListener(delegate()
        {
            CG();
        });

        startbtn = this.GetChildComponent<Button>("start/grid/startbtn");
        startbtn.onClick.AddListener(delegate ()
        {
            StartGame();
        });
        loadbtn = this.GetChildComponent<Button>("start/grid/loadbtn");
        level = this.GetChildComponent<Text>("btnbase", loadbtn.gameObject);
    }

    protected override void OnInit()
    {
        base.OnInit();

        // The label reads as world-level; for example, world 2 at level 3 gives 继续2-3开始.
        if (ES3.Load<bool>("SavedData"))
        {
            loadbtn.gameObject.SetActive(true);
            loadbtn.onClick.AddListener(delegate () 
            {
                LoadGame();
            });
            level.text = string.Format("继续{0}-{1}开始", ES3.Load<int>("CurrentWorld"), ES3.Load<int>("CurrentLevel"));
        }
    }

    private void CG()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);
        Destroy(false);
        Singleton<LoadingManager>.Get().LoadLoadingScene("scene_cg");
    }

    private void StartGame()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Start, false);
        Destroy(false);
        // Players with GuideIndex 0 go to the guide scene and others to the colony; SavedData is
        // cleared and all saves are reset, so continue stays hidden on the next launch unless
        // SavedData is set again.
        Singleton<LoadingManager>.Get().LoadLoadingScene(ES3.Load<int>("GuideIndex") == 0 ? "scene_guide" : "scene_colony");
        ES3.Save<bool>("SavedData", false);
        GameManager.NewGame = true;
        MMPersistentSingleton<GameManager>.Instance.ResetAllSaves();
        ES3.Save<int>("TemporaryCharacterId", 0);
    }

    private void LoadGame()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Start, false);
        Destroy(false);
        // Saved state is restored before the game scene is requested.
        MMPersistentSingleton<GameManager>.Instance.Restore();
        Singleton<LoadingManager>.Get().LoadLoadingScene("scene_game");
    }
}
