using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using Nova.Manager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test class gets a fresh engine and its own save folder (GAME_DATA_DIR).</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>Errors and exceptions the game logged (the engine logs what a script throws).</summary>
    protected readonly List<string> Errors = new List<string>();

    protected GameTest()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        ResetEngine();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition + "\n" + stackTrace);
    }

    protected void AssertNoErrors() => Assert.True(Errors.Count == 0, string.Join("\n", Errors));

    /// <summary>A fresh engine, as when the program stops and starts again on the same save.</summary>
    protected static void ResetEngine()
    {
        EngineLoop.Reset();
        // The game's singletons outlive the engine: drop the screens they cached, and the data
        // lists the managers load once per run, so the next start reads its own save.
        Singleton<UIManager>.Get().Clear();
        Singleton<LoaderPoolManager>.Get().Clear();
        foreach (var type in new[] { typeof(CharacterManager), typeof(LootManager), typeof(WeaponManager), typeof(NpcManager), typeof(SkillManager), typeof(EnemyManager), typeof(ArtifactObserver) })
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly && !field.FieldType.IsValueType) field.SetValue(null, null);
        SkillManager.CurSkill1Id = SkillManager.CurSkill2Id = -1;
        InputManager.InputBlock = false;
        GameManager.NewGame = GameManager.FreeResources = GameManager.IsDying = false;
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineLoop.Reset();
        SceneManager.SceneBuilders.Clear();
        SceneBuilders.ConfigureLevel = null;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Starts the program as the host does and plays frames until the title screen is up.</summary>
    protected void BootToLogo()
    {
        Program.Boot();
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_logopanel") != null, 1000));
    }

    /// <summary>The open screen of that name under CanvasRoot, or null.</summary>
    protected static GameObject View(string name)
    {
        var view = GameObject.Find("UIRoot/CanvasRoot/" + name);
        return view != null && view.activeInHierarchy ? view : null;
    }

    protected static void Click(string path) => Assert.True(Program.Click(path), "nothing to click at " + path);

    protected static string SceneName => SceneManager.GetActiveScene().name;

    /// <summary>From the title screen into a scene through the loading screen, as the game goes.</summary>
    protected static void LoadScene(string name)
    {
        SceneBuilders.Register();
        Singleton<LoadingManager>.Get().LoadLoadingScene(name);
        Assert.True(EngineLoop.StepUntil(() => SceneName == name && View("prefab_ui_loadingpanel") == null, 1000));
        EngineLoop.Step(2);
    }

    /// <summary>From the title screen into a run, as the mode screen starts one: the save values set by
    /// save, Random seeded, then scene_game through the loading screen (configure may change the level
    /// generator's inspector values first); the level intro ends in the lucky wheel's offer, which the
    /// player turns down.</summary>
    protected void StartRun(Action save = null, int seed = 1, Action<TilemapManager> configure = null)
    {
        BootToLogo();
        ES3.Save("GuideIndex", 12);
        save?.Invoke();
        GameManager.IsGaming = true;
        SceneBuilders.ConfigureLevel = configure;
        UnityEngine.Random.InitState(seed);
        LoadScene("scene_game");
        if (EngineLoop.StepUntil(() => View("prefab_ui_luckywheelpanel") != null, 200))
            Click("UIRoot/CanvasRoot/prefab_ui_luckywheelpanel/top/backbtn");
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_luckywheelpanel") == null, 100));
    }

    /// <summary>The next level, as the level reward screen goes on: "Save", the HUD closed, scene_game again.</summary>
    protected static void NextLevel()
    {
        MMGameEvent.Trigger("Save");
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
        LoadScene("scene_game");
    }

    /// <summary>A save past the tutorial, then the colony with its hub open; save lets a test set
    /// saved values before the colony reads them.</summary>
    protected void OpenColony(Action save = null)
    {
        BootToLogo();
        ES3.Save("GuideIndex", 12);
        save?.Invoke();
        LoadScene("scene_colony");
        Assert.NotNull(View("prefab_ui_colonypanel"));
    }
}
