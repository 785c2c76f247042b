/*
 * Plays whole runs through the UI as a player would: helpers find objects by hierarchy path under
 * UIRoot/CanvasRoot, click buttons, and play frames with EngineLoop until a view opens or a scene
 * finishes loading. Each test opens the colony or boots to the logo, closes the offline screen,
 * and moves on through NPC talks, the mode screen, portals or the pause menu, with ES3 saves
 * setting up state beforehand. Every test ends with AssertNoErrors.
 */
using System.Linq;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A run as the player starts it: new game on the title screen, the colony, NPC 5's mode screen,
/// the levels through the exit portal, pause and quit, continue.</summary>
public class RunProgressTests : CombatTest
{
    const string Ui = "UIRoot/CanvasRoot/";
    const string Hub = Ui + "prefab_ui_colonypanel/";
    const string Talk = Ui + "prefab_ui_talkingpanel/talking/";

    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// A missing object counts as not shown, so destroyed panels also read as hidden.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) is GameObject go && go.activeInHierarchy;
    /// <summary>
    /// A view gets 300 frames to appear; the failure message names it.
    /// </summary>
    static void WaitOpen(string view) => Assert.True(EngineLoop.StepUntil(() => View(view) != null, 300), view + " does not open");
    /// <summary>
    /// The scene name alone is not enough: the loading panel must also be gone, within 2000 frames.
    /// </summary>
    static void WaitScene(string name) =>
        Assert.True(EngineLoop.StepUntil(() => SceneName == name && View("prefab_ui_loadingpanel") == null, 2000), name + " does not load");

    /// <summary>The colony's hub, its offline screen closed.</summary>
    static void CloseOffline()
    {
        WaitOpen("prefab_ui_offlinepanel");
        Click(Ui + "prefab_ui_offlinepanel/btns/confirmbtn");
        EngineLoop.Step(30);
    }

    /// <summary>The player stands by the NPC and presses the hub's talk button.</summary>
    static void TalkTo(int npc)
    {
        // The trigger is sent straight to the NPC with the player's collider, instead of walking
        // the player there.
        GameObject.Find("npc" + npc).SendMessage("OnTriggerEnter2D", ColonyManager.Instance.Player.GetComponent<Collider2D>());
        Click(Hub + "root/bottomright/pickup");
        // 40 frames let the talking panel open before callers click its branches.
        EngineLoop.Step(40);
    }

    static void Reply(int branch)
    {
        Click(Talk + "list/branch/branch" + branch + "/bg");
        EngineLoop.Step(40);
    }

    /// <summary>NPC 5's extra button opens the mode screen, whose confirm starts a run.</summary>
    static void RunFromNpc5()
    {
        TalkTo(5);
        Click(Talk + "branch_ui/bg");
        EngineLoop.Step(20);
        Assert.NotNull(View("prefab_ui_modepanel"));
        // Seeds Unity's random generator with 1 right before the confirm click that generates the
        // run.
        Random.InitState(1);
        Click(Ui + "prefab_ui_modepanel/root/btns/confirmbtn");
        WaitScene("scene_game");
        EngineLoop.Step(2);
    }

    /// <summary>Onto the exit room's portal, confirm, then the level selection's confirm.</summary>
    static void ThroughThePortal()
    {
        // Touch puts the player on the one portal found in the level.
        Touch(Object.FindObjectOfType<PropPortal>(), Player);
        WaitOpen("prefab_ui_portalpanel");
        Click(Ui + "prefab_ui_portalpanel/btns/confirmbtn");
        WaitOpen("prefab_ui_portallevelselectpanel");
        Click(Ui + "prefab_ui_portallevelselectpanel/btns/confirmbtn");
        WaitScene("scene_game");
        EngineLoop.Step(2);
    }

    [Fact]
    public void EveryColonyNpcTalksItsQuestThenItsLastTalk()
    {
        // The NPCs met in runs are unlocked, so all thirteen stand in the colony.
        OpenColony(() => ES3.Save("NpcUnlock", Enumerable.Repeat(true, 16).ToArray()));
        CloseOffline();
        var player = ColonyManager.Instance.Player;
        // Each talk opens with no quest shown and the first reply reveals it; cancel closes the
        // talk and the exit trigger undoes TalkTo's enter, so the next NPC starts clean.
        for (int npc = 1; npc <= 13; npc++)
        {
            TalkTo(npc);
            Assert.False(Shown(Talk + "list/quest"));
            Reply(1);
            Assert.True(Shown(Talk + "list/quest"), "npc" + npc);
            Click(Talk + "cancelbtn");
            EngineLoop.Step(20);
            GameObject.Find("npc" + npc).SendMessage("OnTriggerExit2D", player.GetComponent<Collider2D>());
        }

        // Past their last quest, each says a line with no quest and a reply that ends the talk.
        ES3.Save("NpcTalkingIndex", Enumerable.Range(1, 16).Select(npc => npc == 2 ? 3 : 2).ToArray());
        // With the index save above, NPC 2's talk index is 3 and every other is 2, and all talk
        // states are false; the test treats this as past each last quest.
        ES3.Save("NpcTalkingState", new bool[16]);
        for (int npc = 1; npc <= 13; npc++)
        {
            TalkTo(npc);
            Assert.NotEqual("", TextAt(Talk + "content"));
            Assert.False(Shown(Talk + "list/quest"));
            // Only one reply branch is offered, and choosing it closes the talking panel.
            Assert.False(Shown(Talk + "list/branch/branch2"));
            Reply(1);
            Assert.Null(View("prefab_ui_talkingpanel"));
            GameObject.Find("npc" + npc).SendMessage("OnTriggerExit2D", player.GetComponent<Collider2D>());
        }
        AssertNoErrors();
    }

    [Fact]
    public void Npc5sModeScreenStartsARunWhosePortalLeadsLevelByLevelToTheBoss()
    {
        OpenColony();
        CloseOffline();
        RunFromNpc5();
        // A new run starts at world 1, level 1, total level 1, and the HUD shows no coins and no
        // keys.
        Assert.Equal((1, 1, 1), (Map.CurrentWorld, Map.CurrentLevel, Map.CurrentTotalLevel));
        Assert.Equal(("0", "0"), (TextAt(Hud + "topright/coin/coinvalue"), TextAt(Hud + "topright/key/value")));

        // The level intro plays, then ends in the lucky wheel's offer.
        WaitOpen("prefab_ui_luckywheelpanel");
        // By the time the wheel opens, the HUD's opening intro is hidden.
        Assert.False(Shown(Hud + "opening"));
        Click(Ui + "prefab_ui_luckywheelpanel/top/backbtn");
        EngineLoop.Step(30);

        ThroughThePortal();
        Assert.Equal((1, 2, 2), (Map.CurrentWorld, Map.CurrentLevel, Map.CurrentTotalLevel));
        ThroughThePortal();
        Assert.Equal((1, 3, 3), (Map.CurrentWorld, Map.CurrentLevel, Map.CurrentTotalLevel));
        // The third level holds a boss room and no portal, so the run goes no further by portal.
        Assert.Contains(GameObject.Find("TilemapManager/Rooms").GetComponentsInChildren<TilemapRoom>(),
            r => r.tilemapRoomType == TilemapRoomType.TilemapRoomType_Boss);
        Assert.Null(Object.FindObjectOfType<PropPortal>());
        AssertNoErrors();
    }

    [Fact]
    public void NewGameStartsARunOverAndPauseQuitOffersToContinueItWithItsCoinsAndKeys()
    {
        // A run saved at 1-2 with 4 of 6 health and artifact 8.
        SceneBuilders.Register();
        // Boots to the logo screen before any save keys are written, so the saved run is in place
        // when the start button is clicked.
        BootToLogo();
        ES3.Save("GuideIndex", 12);
        ES3.Save("SavedData", true);
        ES3.Save("CurrentLevel", 2);
        ES3.Save("CurrentHealth", 4);
        ES3.Save("MaximumHealth", 6);
        ES3.Save("ArtifactList", new[] { 8 });

        // The start button, then the colony, its offline screen, and NPC 5's mode screen into a
        // run.
        void NewGame()
        {
            Click(Ui + "prefab_ui_logopanel/start/grid/startbtn");
            WaitScene("scene_colony");
            CloseOffline();
            RunFromNpc5();
        }
        // Pause, exit, then confirm the prompt, ending back on the logo scene.
        void PauseQuit()
        {
            Click(Hud + "topright/pause");
            WaitOpen("prefab_ui_pausepanel");
            Click(Ui + "prefab_ui_pausepanel/bottomright/exitbtn");
            Click(Ui + "prefab_ui_subpanel/btns/confirmbtn");
            WaitScene("scene_logo");
        }
        // A new game ignores the save: the checks show it starts at 1-1 with full health and
        // without artifact 8.
        NewGame();
        Assert.Equal((1, 1, 1), (Map.CurrentWorld, Map.CurrentLevel, Map.CurrentTotalLevel));
        Assert.Equal(Player.Health.MaximumHealth, Player.Health.CurrentHealth);
        Assert.DoesNotContain(8, ES3.Load<int[]>("ArtifactList"));

        // Coins and keys are added during the run so the continue can be checked to keep them.
        Main.AddItem("coin", 25);
        Main.AddItem("key", 2);
        PauseQuit();
        // After quitting, the logo screen offers the load button for the run.
        Assert.True(Shown(Ui + "prefab_ui_logopanel/start/grid/loadbtn"));

        Click(Ui + "prefab_ui_logopanel/start/grid/loadbtn");
        WaitScene("scene_game");
        EngineLoop.Step(2);
        // Continuing restores 1-1, where the run was quit, along with the 25 coins and 2 keys.
        Assert.Equal((1, 1, 1), (Map.CurrentWorld, Map.CurrentLevel, Map.CurrentTotalLevel));
        Assert.Equal((25, 2), (Main.GetQuantity("coin"), Main.GetQuantity("key")));

        // Quit again: a new game's run starts with none of them.
        PauseQuit();
        // This new game starts from the run just saved with coins and keys, which it must not
        // carry over.
        NewGame();
        Assert.Equal((0, 0), (Main.GetQuantity("coin"), Main.GetQuantity("key")));
        AssertNoErrors();
    }

    [Fact]
    public void TheHubsPrivacyButtonOpensThePrivacyNoticeUntilConfirmed()
    {
        OpenColony();
        CloseOffline();
        Click(Hub + "root/topleft/privacybtn");
        // The privacy panel is found at the root by its clone name, not under UIRoot.
        Assert.NotNull(GameObject.Find("prefab_ui_privacypanel(Clone)"));
        Click("prefab_ui_privacypanel(Clone)/popup/confirmbtn");
        // Two frames for the panel to be removed after confirm.
        EngineLoop.Step(2);
        Assert.Null(GameObject.Find("prefab_ui_privacypanel(Clone)"));
        AssertNoErrors();
    }
}
