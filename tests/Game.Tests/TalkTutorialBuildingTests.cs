/*
 * Plays NPC talks and quests, the tutorial guide, colony buildings and the story cut-scene, then
 * checks ES3 keys and shown objects. Trigger entry is simulated with SendMessage. A building click
 * is simulated by writing BuildingManager's private static BuildingIndex through reflection and
 * calling Action. A clip's end is simulated by calling OnAnimationFinished. So these paths run
 * without physics, raycasts or animation. Loot is seeded with SaveLoot, which writes both the save
 * and LootManager's static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>NPC talks and quests, the tutorial scene, the colony buildings and the cut-scenes.</summary>
public class TalkTutorialBuildingTests : GameTest
{
    const string Hub = "UIRoot/CanvasRoot/prefab_ui_colonypanel/";
    const string Talk = "UIRoot/CanvasRoot/prefab_ui_talkingpanel/talking/";
    const string Guide = "UIRoot/CanvasRoot/prefab_ui_guidepanel/";
    const string Upgrade = "UIRoot/CanvasRoot/prefab_ui_artifactupgradepanel/root/";

    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Building popups use the world-space TextMeshPro component, not the UI Text one.
    /// </summary>
    static string TmpAt(string path) => GameObject.Find(path).GetComponent<TextMeshPro>().text;
    /// <summary>
    /// Shown is false when nothing active sits at the path and also when a parent is inactive,
    /// because GameObject.Find skips inactive objects and activeInHierarchy checks the parents.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) is GameObject go && go.activeInHierarchy;

    /// <summary>The colony with its hub, the offline screen closed; save sets saved values first.</summary>
    void OpenHub(Action save = null)
    {
        // LastPlayTime is not moved ahead here, so a test that counts essence reads its starting
        // value only after OpenHub returns.
        OpenColony(save);
        Click("UIRoot/CanvasRoot/prefab_ui_offlinepanel/btns/confirmbtn");
        EngineLoop.Step(30);
    }

    /// <summary>Loot counts as the save holds them at start. LootManager reads "LootCount" once per process,
    /// so its copy is set alongside.</summary>
    static void SaveLoot(params int[] counts)
    {
        // Counts fill the first slots of an eight-slot array and the rest stay 0; SaveLoot(2, 1)
        // gives {2, 1, 0, 0, 0, 0, 0, 0}. More than eight counts make CopyTo throw.
        var all = new int[8];
        counts.CopyTo(all, 0);
        ES3.Save("LootCount", all);
        // A separate list is built, so the saved array and LootManager's copy do not share
        // storage.
        LootManager.lootList = new List<int>(all);
    }

    static void UnlockNpc(int npc)
    {
        // npc is 1-based, so UnlockNpc(2) sets index 1. NpcUnlock must already hold an array of at
        // least npc entries when the save callback runs.
        var unlock = ES3.Load<bool[]>("NpcUnlock");
        unlock[npc - 1] = true;
        ES3.Save("NpcUnlock", unlock);
    }

    /// <summary>The physics engine's call when the player's collider enters or leaves a trigger.</summary>
    static void Enter(string name, Character player) => GameObject.Find(name).SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
    /// <summary>
    /// Leave sends the matching exit message; the tests call it between NPCs so only one is in
    /// range at a time.
    /// </summary>
    static void Leave(string name, Character player) => GameObject.Find(name).SendMessage("OnTriggerExit2D", player.GetComponent<Collider2D>());

    /// <summary>The player stands by the NPC and presses the hub's talk button; the line types in.</summary>
    static void TalkTo(string npc)
    {
        // Entering the trigger shows the hub's pickup button, which starts the talk, and forty
        // steps let the line type in.
        Enter(npc, ColonyManager.Instance.Player);
        Assert.True(Shown(Hub + "root/bottomright/pickup"));
        Click(Hub + "root/bottomright/pickup");
        EngineLoop.Step(40);
    }

    static void Reply(int branch)
    {
        // branch is 1-based and names the children branch1, branch2 and so on.
        Click(Talk + "list/branch/branch" + branch + "/bg");
        EngineLoop.Step(40);
    }

    [Fact]
    public void NpcTalkShowsItsSavedStageAndRepliesMoveToAnotherStageOrEndIt()
    {
        OpenHub(() =>
        {
            UnlockNpc(2);
            SaveLoot();
        });
        TalkTo("npc2");
        Assert.NotNull(View("prefab_ui_talkingpanel"));
        // The talk hides the hub by disabling its Canvas.
        Assert.False(GameObject.Find(Hub).GetComponent<Canvas>().enabled);
        Assert.Equal("军械师", TextAt(Talk + "name"));
        Assert.Equal("Space essence is scarce these days.", TextAt(Talk + "content"));
        Assert.Equal("Can I help?", TextAt(Talk + "list/branch/branch1/content"));
        Assert.Equal("Goodbye.", TextAt(Talk + "list/branch/branch2/content"));
        Assert.False(Shown(Talk + "list/quest"));
        Assert.Equal("武器升级", TextAt(Talk + "branch_ui/content"));

        // Reply 1 moves to the quest stage: one required item with 0 held, the second item slot
        // hidden, and a reward of 500 essence.
        Reply(1);
        Assert.Equal("Trade me this and take the essence.", TextAt(Talk + "content"));
        Assert.True(Shown(Talk + "list/quest"));
        Assert.Equal("0/1", TextAt(Talk + "list/quest/items/item1/count"));
        Assert.False(Shown(Talk + "list/quest/items/item2"));
        Assert.Equal("Space essence x500", TextAt(Talk + "reward/item1/content"));

        // Reply 2 on the quest stage returns to the opening stage, and reply 2 there ends the
        // talk.
        Reply(2);
        Assert.Equal("Space essence is scarce these days.", TextAt(Talk + "content"));
        Assert.False(Shown(Talk + "list/quest"));

        Reply(2);
        Assert.Null(View("prefab_ui_talkingpanel"));
        Assert.True(GameObject.Find(Hub).GetComponent<Canvas>().enabled);
        // Ending without handing in leaves NPC 2's entry at index 1 in NpcTalkingState false and
        // its talk index at 1.
        Assert.False(ES3.Load<bool[]>("NpcTalkingState")[1]);
        Assert.Equal(1, ES3.Load<int[]>("NpcTalkingIndex")[1]);
    }

    [Fact]
    public void HandingInAQuestTakesItsItemsAndGivesItsRewardThenTheNextTalkFollows()
    {
        OpenHub(() =>
        {
            UnlockNpc(2);
            // Loot {1, 0, 1, 2}: the first quest takes the single item in slot 2, and the second
            // takes slot 0's one and slot 3's two.
            SaveLoot(1, 0, 1, 2);
        });
        // The essence is read after OpenHub, so any offline grant is already included.
        int essence = ES3.Load<int>("SpaceEssence");
        TalkTo("npc2");
        Reply(1);
        Reply(1);
        Assert.Null(View("prefab_ui_talkingpanel"));
        Assert.Equal(essence + 500, ES3.Load<int>("SpaceEssence"));
        Assert.Equal((essence + 500).ToString(), TextAt(Hub + "root/topright/coin/coinvalue"));
        // Only slot 2 drops, from 1 to 0, and Take(4) compares the first four of the eight slots.
        Assert.Equal(new[] { 1, 0, 0, 2 }, ES3.Load<int[]>("LootCount").Take(4));
        // Handing in the quest moves NPC 2's talk index from 1 to 2.
        Assert.Equal(2, ES3.Load<int[]>("NpcTalkingIndex")[1]);

        // The NPC's second talk.
        Click(Hub + "root/bottomright/pickup");
        // No new Enter is needed because the player never left the trigger, so the pickup click
        // above opens the next talk.
        EngineLoop.Step(40);
        Assert.False(Shown(Talk + "list/quest"));
        Reply(1);
        Assert.Equal("Soul essence for a few more things?", TextAt(Talk + "content"));
        Assert.True(Shown(Talk + "list/quest"));
        // Counts read held over required: 1 of 1 and 2 of 2, so the quest can be handed in.
        Assert.Equal("1/1", TextAt(Talk + "list/quest/items/item1/count"));
        Assert.Equal("2/2", TextAt(Talk + "list/quest/items/item2/count"));
        Assert.Equal("Soul essence x5", TextAt(Talk + "reward/item1/content"));
        Reply(1);
        Assert.Null(View("prefab_ui_talkingpanel"));
        Assert.Equal(5, ES3.Load<int>("SoulEssence"));
        Assert.Equal("5", TextAt(Hub + "root/topright/soul/soulvalue"));
        // After the second hand-in, every one of the eight slots is 0.
        Assert.All(ES3.Load<int[]>("LootCount"), n => Assert.Equal(0, n));
        Assert.Equal(3, ES3.Load<int[]>("NpcTalkingIndex")[1]);

        // Its last talk holds no quest.
        Click(Hub + "root/bottomright/pickup");
        EngineLoop.Step(40);
        Assert.Equal("Thanks for the trades. Come back any time.", TextAt(Talk + "content"));
        Assert.False(Shown(Talk + "list/quest"));
        Reply(1);
        Assert.Null(View("prefab_ui_talkingpanel"));
        AssertNoErrors();
    }

    [Fact]
    public void AQuestIsRefusedWithoutItsItemsAndTheAdGivesItsRewardTheNpcJoining()
    {
        // npc1 is still locked and all loot is 0, so its quest asks for 2 and 1 items that are not
        // held.
        OpenHub(() => SaveLoot());
        TalkTo("npc1");
        Reply(1);
        Assert.Equal("0/2", TextAt(Talk + "list/quest/items/item1/count"));
        Assert.Equal("0/1", TextAt(Talk + "list/quest/items/item2/count"));
        Assert.Equal("Joins the colony", TextAt(Talk + "reward/item1/content"));

        // Reply 1 on a quest short of items is refused: the talk stays open, NPC 1 stays locked
        // and its index stays 1.
        Reply(1);
        Assert.NotNull(View("prefab_ui_talkingpanel"));
        Assert.False(ES3.Load<bool[]>("NpcUnlock")[0]);
        Assert.Equal(1, ES3.Load<int[]>("NpcTalkingIndex")[0]);

        // Reply 2 grants the reward without the items. It unlocks NPC 1 at index 0 and moves its
        // talk index to 2.
        Reply(2);
        Assert.Null(View("prefab_ui_talkingpanel"));
        Assert.True(ES3.Load<bool[]>("NpcUnlock")[0]);
        Assert.Equal(2, ES3.Load<int[]>("NpcTalkingIndex")[0]);
        var npc = GameObject.Find("npc1");
        // Joining disables the NPC's collider and spawns fx_npc_join, and sixty steps later the
        // NPC has scaled to zero.
        Assert.False(npc.GetComponent<BoxCollider2D>().enabled);
        Assert.NotNull(GameObject.Find("Fx/fx_npc_join"));
        EngineLoop.Step(60);
        Assert.Equal(Vector3.zero, npc.transform.localScale);
    }

    [Fact]
    public void TheExtraButtonNpcs14To16AndTheCharacterStandOpenTheirScreens()
    {
        OpenHub();
        var player = ColonyManager.Instance.Player;
        TalkTo("npc1");
        // branch_ui is the extra button beside the branches; on npc1 it closes the talk and opens
        // the temporary weapon screen.
        Click(Talk + "branch_ui/bg");
        EngineLoop.Step(20);
        Assert.Null(View("prefab_ui_talkingpanel"));
        Assert.NotNull(View("prefab_ui_temporaryweaponpanel"));
        Leave("npc1", player);

        // NPCs 14 and 16 and the character stand open their screens straight from the talk click.
        TalkTo("npc14");
        Assert.NotNull(View("prefab_ui_wikipanel"));
        Leave("npc14", player);
        TalkTo("npc16");
        Assert.NotNull(View("prefab_ui_skillupgradepanel"));
        Leave("npc16", player);
        TalkTo("character2");
        Assert.NotNull(View("prefab_ui_characterpanel"));
        Leave("character2", player);

        // npc15 moves the player to FittingRoomPos, sets the fitting room's Use bool and opens the
        // skin screen; the extra forty steps cover the move.
        TalkTo("npc15");
        EngineLoop.Step(40);
        Assert.Equal(ColonyManager.Instance.FittingRoomPos.position, player.transform.position);
        Assert.True(ColonyManager.Instance.FittingRoom.GetBool("Use"));
        Assert.NotNull(View("prefab_ui_skinpanel"));
    }

    static GuideView GuideScreen => View("prefab_ui_guidepanel").GetComponent<GuideView>();

    void StartGuide()
    {
        SceneBuilders.Register();
        BootToLogo();
        Click("UIRoot/CanvasRoot/prefab_ui_logopanel/start/grid/startbtn");
        // The wait covers both the scene change and the loading panel closing, and then two steps
        // let the guide panel show.
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_guide" && View("prefab_ui_loadingpanel") == null, 1000));
        EngineLoop.Step(2);
        Assert.NotNull(View("prefab_ui_guidepanel"));
    }

    static void Next(int step)
    {
        // step is the panel number, which is also the child's name under the guide panel.
        Click(Guide + step + "/btnnext");
        EngineLoop.Step();
    }

    /// <summary>Which of the guide's numbered panels are shown.</summary>
    static string Panels() => string.Concat(Enumerable.Range(1, 9).Where(i => Shown(Guide + i)));

    [Fact]
    public void GuideStepsAdvanceOnNextAndTriggersTheRoomHoldsUntilTwoKillsAndTheChosenArtifactIsPicked()
    {
        StartGuide();
        var player = GuideManager.Instance.Player;
        // Panels joins the numbers of the shown panels, so "1" means only panel 1 is shown and ""
        // means none.
        Assert.Equal("1", Panels());
        Next(1);
        Assert.Equal("2", Panels());
        Assert.True(Shown(Guide + "root/joypad"));
        Enter("GuideTrigger1", player);
        Assert.Equal("", Panels());
        // Trigger 1 shows no panel and hides itself, so it fires only once.
        Assert.False(Shown("GuideTrigger1"));
        Enter("GuideTrigger2", player);
        Assert.Equal("3", Panels());
        // Panel 3 blocks input until its next button is pressed.
        Assert.True(InputManager.InputBlock);
        Next(3);
        Assert.False(InputManager.InputBlock);
        Enter("GuideTrigger3", player);
        Next(4);
        Assert.Equal("5", Panels());
        Next(5);
        Assert.True(Shown(Guide + "root/dodge"));
        Enter("GuideTrigger4", player);
        Assert.Equal("6", Panels());

        // The player opens the room's door, the next step locks the room behind them.
        var doors = GameObject.Find("GuideRoom").GetComponent<GuideRoom>().Doors;
        // The first entry opens door1, which clears its DoorBlock.
        Enter("GuideRoom/door1", player);
        Assert.False(doors[0].DoorBlock.activeSelf);
        // Next on panel 6 closes the door behind the player and locks every door.
        Next(6);
        Assert.True(Shown(Guide + "root/shoot"));
        Assert.True(doors[0].DoorBlock.activeSelf);
        Assert.All(doors, d => Assert.True(d.Lock));
        // The room holds until two EnemyDeath events: after one, the doors stay locked and
        // entering door1 leaves it blocked. After the second, every door unlocks, its block clears
        // and panel 7 shows.
        MMGameEvent.Trigger("EnemyDeath");
        Enter("GuideRoom/door1", player);
        Assert.True(doors[0].DoorBlock.activeSelf);
        Assert.Equal("", Panels());
        MMGameEvent.Trigger("EnemyDeath");
        Assert.All(doors, d => Assert.False(d.Lock || d.DoorBlock.activeSelf));
        Assert.Equal("7", Panels());

        // Clicking a card's base selects that card alone.
        Click(Guide + "7/bottom/grid/card2/prefab_ui_card/hide/base1");
        Assert.True(Shown(Guide + "7/bottom/grid/card2/select"));
        Assert.False(Shown(Guide + "7/bottom/grid/card1/select"));
        Click(Guide + "7/bottom/selectbtn");
        // card2 maps to ArtifactsList[1]. The pick adds that artifact to the manager's Content,
        // records its ItemID in ArtifactWikiList and shows its name on the new-artifact card.
        var chosen = ArtifactObserver.ArtifactsList[1].data;
        Assert.Contains(chosen, ArtifactManager.Instance.Content);
        Assert.Contains(chosen.ItemID, ES3.Load<int[]>("ArtifactWikiList"));
        Assert.Equal(chosen.ItemName, TextAt(Guide + "root/newartifact/card/name"));
        Assert.Equal("", Panels());

        // Trigger 5 leads through panels 8 and 9; after 9 no panel shows and the player's
        // controller has free movement.
        Enter("GuideTrigger5", player);
        Assert.Equal("8", Panels());
        Next(8);
        Assert.Equal("9", Panels());
        Next(9);
        Assert.Equal("", Panels());
        Assert.True(player.Controller.FreeMovement);
    }

    [Fact]
    public void GuidePortalSavesStepNineAndLoadsTheColony()
    {
        StartGuide();
        // Entering the portal right at the start saves GuideIndex 9, even though no step has been
        // done.
        Enter("GuidePortal", GuideManager.Instance.Player);
        Assert.Equal(9, ES3.Load<int>("GuideIndex"));
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_colony" && View("prefab_ui_colonypanel") != null, 1000));
        Assert.Null(View("prefab_ui_guidepanel"));
    }

    /// <summary>
    /// id is 1-based and follows the order GetComponentsInChildren returns, which by default counts
    /// only active buildings.
    /// </summary>
    static Building Building(int id) => BuildingManager.Instance.GetComponentsInChildren<Building>()[id - 1];

    /// <summary>A click on a building's "action_N" collider, as BuildingManager.Update handles the raycast hit
    /// (the engine's raycast is not rebuilt): it notes the building clicked, then runs its Action.</summary>
    static void ClickBuilding(int id)
    {
        // The index is the number after the underscore in the collider's name, so action_2 gives
        // 2. It is written into BuildingIndex before Action runs, matching the order
        // BuildingManager.Update uses.
        var collider = GameObject.Find("BuildingManager/building" + id + "/action_" + id).GetComponent<BoxCollider>();
        int index = int.Parse(collider.name.Split('_')[1]);
        typeof(BuildingManager).GetField("BuildingIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, index);
        Building(index).Action();
        EngineLoop.Step();
    }

    /// <summary>
    /// Single throws unless exactly one popup is shown, so each call also checks that the popups
    /// exclude each other.
    /// </summary>
    static string Popup(int id) => new[] { "popup_build", "popup_building", "popup_work", "popup_working", "popup_completed" }
        .Single(p => Shown("BuildingManager/building" + id + "/popup/" + p));

    /// <summary>
    /// Parses the hh:mm:ss timer text; for example, 00:59:55 gives 3595.
    /// </summary>
    static int Seconds(string hhmmss) => (int)TimeSpan.Parse(hhmmss).TotalSeconds;

    [Fact]
    public void BuildingSpendsItsMaterialsTheAdHalvesTheTimeLeftAndThenItWorks()
    {
        // With loot {2, 1}, building 1 shows 2/2 and can be built, while building 2 shows 1/2 and
        // is refused with the loot untouched.
        OpenHub(() => SaveLoot(2, 1));
        const string b1 = "BuildingManager/building1/";
        Assert.Equal("2/2", TmpAt(b1 + "popup/popup_build/item1/value"));
        Assert.Equal("1/2", TmpAt("BuildingManager/building2/popup/popup_build/item1/value"));
        ClickBuilding(2);
        Assert.Equal("popup_build", Popup(2));
        Assert.Equal(new[] { 2, 1 }, ES3.Load<int[]>("LootCount").Take(2));

        ClickBuilding(1);
        Assert.Equal("popup_building", Popup(1));
        Assert.True(Shown(b1 + "state/building"));
        Assert.Equal("00:01:00", TmpAt(b1 + "popup/popup_building/time"));
        // Building 1 spends both seeded slots, leaving {0, 0}, and the build takes one minute.
        Assert.Equal(new[] { 0, 0 }, ES3.Load<int[]>("LootCount").Take(2));
        // BuildingState 1 marks a building in progress, and BuildingTimer holds its start, within
        // five seconds of now.
        Assert.Equal(1, ES3.Load<int[]>("BuildingState")[0]);
        var started = ES3.Load<DateTime[]>("BuildingTimer")[0];
        Assert.InRange((DateTime.Now - started).TotalSeconds, 0, 5);

        // A second click during the build halves the time left, from 60 to 30 seconds, by moving
        // the saved start 30 seconds earlier.
        ClickBuilding(1);
        Assert.Equal("00:00:30", TmpAt(b1 + "popup/popup_building/time"));
        Assert.Equal(-30, (ES3.Load<DateTime[]>("BuildingTimer")[0] - started).TotalSeconds);
        // Time.time is the engine clock, so the switch to work is measured at about 30 seconds of
        // engine time, within at most 1700 steps.
        float halved = Time.time;
        Assert.True(EngineLoop.StepUntil(() => Popup(1) == "popup_work", 1700));
        Assert.InRange(Time.time - halved, 29f, 31f);
        Assert.True(Shown(b1 + "state/completed"));
        // BuildingState and BuildingPopup both become 2 once the build is done.
        Assert.Equal(2, ES3.Load<int[]>("BuildingState")[0]);
        Assert.Equal(2, ES3.Load<int[]>("BuildingPopup")[0]);
    }

    [Fact]
    public void WorkUpgradesTheChosenArtifactAndTheStateSurvivesARestart()
    {
        OpenHub(() =>
        {
            // Both values are 2 for building 1, which is the state the build test ends in: built,
            // with the work popup up.
            ES3.Save("BuildingState", new[] { 2, 0, 0, 0, 0, 0, 0, 0 });
            ES3.Save("BuildingPopup", new[] { 2, 0, 0, 0, 0, 0, 0, 0 });
        });
        // ArtifactLv[1] is the level of the second artifact, shown as item2 with icon_002.
        int level = ArtifactObserver.ArtifactLv[1];
        ClickBuilding(1);
        Assert.NotNull(View("prefab_ui_artifactupgradepanel"));
        Assert.Equal("artifact_icon_002", GameObject.Find(Upgrade + "list/item2/icon").GetComponent<Image>().sprite.name);
        Assert.Equal("Lv." + level, TextAt(Upgrade + "list/item2/level"));
        Click(Upgrade + "list/item2");
        EngineLoop.Step();
        Assert.Null(View("prefab_ui_artifactupgradepanel"));
        Assert.Equal("popup_working", Popup(1));
        // WorkingArtifact stores the 1-based item number 2, and WorkingTimer stores the work
        // length of 3600 seconds.
        Assert.Equal(2, ES3.Load<int[]>("WorkingArtifact")[0]);
        Assert.Equal(3600, ES3.Load<int[]>("WorkingTimer")[0]);

        const string working = "BuildingManager/building1/popup/popup_working/";
        // After a restart the popup is still working, with 3590 to 3600 seconds left and the timer
        // bar near empty, so this state comes back from the save.
        ResetEngine();
        OpenHub();
        Assert.Equal("popup_working", Popup(1));
        Assert.InRange(Seconds(TmpAt(working + "time")), 3590, 3600);
        Assert.InRange(GameObject.Find(working + "timerbar").transform.localScale.x, 0f, 0.01f);
        Assert.Equal("artifact_icon_002", GameObject.Find(working + "icon").GetComponent<SpriteRenderer>().sprite.name);

        // An hour later the work is done; collecting it raises the artifact's level.
        ResetEngine();
        OpenHub(() =>
        {
            // Moving BuildingTimer back an hour makes the 3600-second work already complete at
            // start.
            var timers = ES3.Load<DateTime[]>("BuildingTimer");
            timers[0] = timers[0].AddHours(-1);
            ES3.Save("BuildingTimer", timers);
        });
        Assert.Equal("popup_completed", Popup(1));
        // Clicking a completed building collects the work: the popup returns to work and the
        // artifact's level rises by one.
        ClickBuilding(1);
        Assert.Equal("popup_work", Popup(1));
        Assert.Equal(level + 1, ES3.Load<int[]>("ArtifactLv")[1]);
    }

    [Fact]
    public void CgStepsThroughItsPartsThenSavesItAndLoadsTheLogo()
    {
        SceneBuilders.Register();
        BootToLogo();
        // The logo's story button loads scene_cg through the loading screen.
        Click("UIRoot/CanvasRoot/prefab_ui_logopanel/story");
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_cg" && View("prefab_ui_loadingpanel") == null, 1000));
        EngineLoop.Step(2);
        Assert.True(Shown("CG/clip1"));
        // Ending clip1 hides it and shows the talk.
        GameObject.Find("CG/clip1").GetComponent<CGAnimationEvent>().OnAnimationFinished();
        Assert.True(Shown("CG/talk/head1") && !Shown("CG/clip1"));
        // Each next click advances one talk line, and after the last line the talk hides and clip2
        // shows. CG is not yet saved at that point.
        Click("CG/talk/next");
        Assert.True(Shown("CG/talk/content2") && !Shown("CG/talk/content1"));
        Click("CG/talk/next");
        Assert.True(Shown("CG/clip2") && !Shown("CG/talk"));
        Assert.False(ES3.Load<bool>("CG"));

        // Only the end of clip2 saves CG as true, after which the logo scene loads.
        GameObject.Find("CG/clip2").GetComponent<CGAnimationEvent>().OnAnimationFinished();
        Assert.True(ES3.Load<bool>("CG"));
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_logo" && View("prefab_ui_logopanel") != null, 1000));
    }
}
