/*
 * Covers the start of the program: the boot into the opening and logo screens, the logo's start,
 * continue and story paths, and what quitting saves. Keys are seeded either after Boot but before
 * the logo appears, or after BootToLogo but before a click, and scene loads are awaited with
 * StepUntil bounded at 1000 steps.
 */
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
    [Fact]
    public void ProgramStartShowsTheOpeningThenTheLogo()
    {
        Program.Boot();
        EngineLoop.Step(2);
        Assert.NotNull(View("prefab_ui_openingpanel"));
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_logopanel") != null, 1000));
        Assert.Equal("scene_logo", SceneName);
        Assert.Null(View("prefab_ui_openingpanel"));
        // GameObject.Find returns null for a missing or inactive object, and Unity's
        // object-to-bool conversion turns null into false, so this asserts the load button is not
        // shown on a fresh save.
        Assert.False(GameObject.Find("UIRoot/CanvasRoot/prefab_ui_logopanel/start/grid/loadbtn"));
    }

    [Fact]
    public void LogoStartOnAFreshSaveLoadsTheGuideThroughTheLoadingScreen()
    {
        BootToLogo();
        Click("UIRoot/CanvasRoot/prefab_ui_logopanel/start/grid/startbtn");
        // Two steps after start, the loading scene is already active with its panel.
        EngineLoop.Step(2);
        Assert.Equal("scene_loading", SceneName);
        Assert.NotNull(View("prefab_ui_loadingpanel"));
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_guide", 1000));
        EngineLoop.Step(2);
        Assert.Null(View("prefab_ui_loadingpanel"));
        // A fresh start does not set SavedData.
        Assert.False(ES3.Load<bool>("SavedData"));
    }

    [Fact]
    public void LogoStartAfterTheGuideLoadsTheColony()
    {
        BootToLogo();
        // GuideIndex 9 is the value the guide portal saves, and with it start skips the guide and
        // goes to the colony.
        ES3.Save("GuideIndex", 9);
        Click("UIRoot/CanvasRoot/prefab_ui_logopanel/start/grid/startbtn");
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_colony", 1000));
    }

    [Fact]
    public void ContinueRestoresTheSavedRunAndStoryPlaysTheCg()
    {
        Program.Boot();
        // These keys are saved after Boot but before the logo appears, so the logo reads them when
        // it builds its load button.
        ES3.Save("SavedData", true);
        ES3.Save("PassRoomCount", 4);
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_logopanel") != null, 1000));
        Assert.Equal("继续1-1开始", GameObject.Find("UIRoot/CanvasRoot/prefab_ui_logopanel/start/grid/loadbtn/btnbase").GetComponent<UnityEngine.UI.Text>().text);
        Click("UIRoot/CanvasRoot/prefab_ui_logopanel/start/grid/loadbtn");
        // PassRoomCount and IsGaming are set by the click itself, before any step, while the scene
        // change follows over later steps.
        Assert.Equal(4, MoreMountains.TopDownEngine.GameManager.Instance.PassRoomCount);
        Assert.True(MoreMountains.TopDownEngine.GameManager.IsGaming);
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_game", 1000));
    }

    [Fact]
    public void QuitSavesThePlayTimeAndTheNextStartReadsTheSave()
    {
        BootToLogo();
        ES3.Save("SpaceEssence", 123);
        // PlayTime is set 90 seconds back, and quitting stores the elapsed seconds in OnlineTime:
        // 90 plus the few seconds the test takes, hence the range 90 to 100.
        ES3.Save("PlayTime", System.DateTime.Now.AddSeconds(-90));
        EngineLoop.Quit();
        Assert.InRange(ES3.Load<int>("OnlineTime"), 90, 100);

        // After the reset both values come back from the save rather than from memory.
        ResetEngine();
        BootToLogo();
        Assert.Equal(123, ES3.Load<int>("SpaceEssence"));
        Assert.InRange(ES3.Load<int>("OnlineTime"), 90, 100);
    }
}
