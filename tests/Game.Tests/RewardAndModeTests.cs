/*
 * Drives the colony's reward and mode screens through clicks and engine steps, then checks both
 * the ES3 save keys and the on-screen labels. Each test seeds the save through the callback passed
 * to OpenColonyWithOffline or OpenHub. That callback runs before the colony opens, so the screens
 * read those values at start. The path constants build the object paths that Click, TextAt, Active
 * and Alpha resolve, while View reports whether a whole panel exists. ResetEngine between phases
 * starts a fresh colony but keeps the save, which is why the second offline claim adds to the 103
 * essence left by the first.
 */
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The colony's reward screens (offline, online, free space essence) and the mode screen.</summary>
public class RewardAndModeTests : GameTest
{
    /// <summary>
    /// Every screen here is a child of the same canvas root, and each panel constant ends with a
    /// slash so a child path can simply be appended.
    /// </summary>
    const string Root = "UIRoot/CanvasRoot/";
    const string Hub = Root + "prefab_ui_colonypanel/";
    const string Offline = Root + "prefab_ui_offlinepanel/";
    const string Online = Root + "prefab_ui_onlinepanel/";
    const string Free = Root + "prefab_ui_freespaceessencepanel/";
    const string Mode = Root + "prefab_ui_modepanel/";

    /// <summary>
    /// Each helper resolves the path through Program.FindPath and reads one component, so a wrong
    /// path or a missing component fails the test inside the helper rather than in the assertion.
    /// </summary>
    static string TextAt(string path) => Program.FindPath(path).GetComponent<Text>().text;
    /// <summary>
    /// Active reads activeSelf, the object's own flag, so it can be true while a parent is hidden.
    /// </summary>
    static bool Active(string path) => Program.FindPath(path).activeSelf;
    static float Alpha(string path) => Program.FindPath(path).GetComponent<CanvasGroup>().alpha;

    /// <summary>Records the game events sent while it listens.</summary>
    class GameEvents : MMEventListener<MMGameEvent>
    {
        /// <summary>
        /// Every event's name is appended in arrival order, duplicates included; nothing is
        /// recorded before MMEventStartListening or after MMEventStopListening.
        /// </summary>
        public readonly List<string> Names = new List<string>();
        public void OnMMEvent(MMGameEvent e) => Names.Add(e.EventName);
    }

    /// <summary>The colony with the Offline screen (opened over the hub) still up.</summary>
    void OpenColonyWithOffline(Action save = null)
    {
        // Two steps give the Offline panel time to appear, and the NotNull check means every
        // caller starts with it open.
        OpenColony(save);
        EngineLoop.Step(2);
        Assert.NotNull(View("prefab_ui_offlinepanel"));
    }

    /// <summary>The hub with the Offline screen closed; its clock is set ahead so it grants nothing.</summary>
    void OpenHub(Action save = null)
    {
        // Moving LastPlayTime an hour ahead gives a negative away time, which the future-clock
        // test shows grants nothing, so opening the hub leaves the essence alone. The caller's
        // save runs after this and could overwrite LastPlayTime.
        OpenColonyWithOffline(() => { ES3.Save("LastPlayTime", DateTime.Now.AddHours(1)); save?.Invoke(); });
        // Confirm closes the panel, and five steps let it finish before the check that it is gone.
        Click(Offline + "btns/confirmbtn");
        EngineLoop.Step(5);
        Assert.Null(View("prefab_ui_offlinepanel"));
    }

    [Fact]
    public void OfflineGrantsOneEssencePerHourAwayAndFourTimesByAd()
    {
        // With 3.5 hours away and 100 essence, the label shows 3, so only whole hours count.
        // Confirming gives 100 + 3 = 103.
        OpenColonyWithOffline(() => { ES3.Save("SpaceEssence", 100); ES3.Save("LastPlayTime", DateTime.Now.AddHours(-3.5)); });
        Assert.Equal("3 绿钻", TextAt(Offline + "root/reward"));
        Click(Offline + "btns/confirmbtn");
        EngineLoop.Step(5);
        Assert.Null(View("prefab_ui_offlinepanel"));
        Assert.Equal(103, ES3.Load<int>("SpaceEssence"));
        Assert.Equal("103", TextAt(Hub + "root/topright/coin/coinvalue"));
        // The claim sets the flag; quitting the program saves, which stamps the time and clears it.
        Assert.True(ES3.Load<bool>("UpdateLastPlayTime"));
        EngineLoop.Quit();
        Assert.False(ES3.Load<bool>("UpdateLastPlayTime"));
        // The window runs from zero to one minute, so both a stamp in the future and a stale one
        // fail.
        Assert.InRange(DateTime.Now - ES3.Load<DateTime>("LastPlayTime"), TimeSpan.Zero, TimeSpan.FromMinutes(1));

        // Two days away are capped at 24; the ad grants four times that.
        ResetEngine();
        // Two days back is 48 hours, but the timer shows 24:00:00. The ad claim then adds 4 × 24 =
        // 96 to the 103 kept from the first claim.
        OpenColonyWithOffline(() => ES3.Save("LastPlayTime", DateTime.Now.AddDays(-2)));
        Assert.Equal("24:00:00", TextAt(Offline + "root/timer"));
        Click(Offline + "btns/adbtn");
        EngineLoop.Step(5);
        Assert.Null(View("prefab_ui_offlinepanel"));
        Assert.Equal(103 + 96, ES3.Load<int>("SpaceEssence"));
        // The ad claim sets the same flag as the plain claim.
        Assert.True(ES3.Load<bool>("UpdateLastPlayTime"));
    }

    [Fact]
    public void OfflineClockInTheFutureGrantsNothing()
    {
        var future = DateTime.Now.AddHours(2);
        OpenColonyWithOffline(() => { ES3.Save("SpaceEssence", 100); ES3.Save("LastPlayTime", future); });
        Assert.Equal("0 绿钻", TextAt(Offline + "root/reward"));
        // With a zero reward the ad button is refused and the panel stays open; only confirm
        // closes it.
        Click(Offline + "btns/adbtn");
        EngineLoop.Step(5);
        Assert.NotNull(View("prefab_ui_offlinepanel"));
        Click(Offline + "btns/confirmbtn");
        EngineLoop.Step(5);
        Assert.Null(View("prefab_ui_offlinepanel"));
        // After a zero claim, neither the essence nor the UpdateLastPlayTime flag changes.
        Assert.Equal(100, ES3.Load<int>("SpaceEssence"));
        Assert.False(ES3.Load<bool>("UpdateLastPlayTime"));
    }

    [Fact]
    public void OnlineRewardsUnlockedByPlayTimeRaiseTheBuffsAndGrantEssence()
    {
        // An hour played today (OnlineTime) plus a minute since PlayTime unlocks all four rewards.
        OpenHub(() =>
        {
            ES3.Save("SpaceEssence", 100);
            ES3.Save("OnlineTime", 3600);
            ES3.Save("PlayTime", DateTime.Now.AddSeconds(-60));
            // AdventureLv[1] starts at 2, so the test can see a reward raise an existing level to
            // 3, while the unsaved levels 3 and 2 go from 0 to 1.
            ES3.Save(Datas.AdventureLv[1], 2);
        });
        Click(Hub + "root/topright/onlinerewardbtn");
        EngineLoop.Step(2);
        // Opening the online screen disables the hub's Canvas rather than removing the hub; the
        // cancel step re-enables it.
        Assert.False(GameObject.Find(Root + "prefab_ui_colonypanel").GetComponent<Canvas>().enabled);
        // The buff2 label reads 2 before the claim and 3 after, following AdventureLv[1].
        Assert.Equal("2", TextAt(Online + "buffgrid/buff2/level"));
        // A shown mark means a reward is unlocked and not yet claimed.
        for (int i = 0; i < 4; i++) Assert.True(Active(Online + "root/reward/reward" + i + "/mark"));

        Click(Online + "btns/confirmbtn");
        // A single confirm claims all four unlocked rewards, and sixty steps let the claims
        // finish.
        EngineLoop.Step(60);
        // Rewards 0-2 raise the buffs behind lvoffset {3, 1, 2}; reward 3 grants 500 essence.
        Assert.Equal(1, ES3.Load<int>(Datas.AdventureLv[3]));
        Assert.Equal(3, ES3.Load<int>(Datas.AdventureLv[1]));
        Assert.Equal(1, ES3.Load<int>(Datas.AdventureLv[2]));
        Assert.Equal(600, ES3.Load<int>("SpaceEssence"));
        // OnlineReward holds one claimed flag per reward, in the same order as reward0 to reward3.
        Assert.Equal(new[] { true, true, true, true }, ES3.Load<bool[]>("OnlineReward"));
        Assert.Equal("3", TextAt(Online + "buffgrid/buff2/level"));
        Assert.Equal("600", TextAt(Online + "topright/coin/coinvalue"));
        // A claimed reward swaps its mark for got.
        Assert.True(Active(Online + "root/reward/reward3/got"));
        Assert.False(Active(Online + "root/reward/reward3/mark"));

        // Cancel closes the screen and re-enables the hub, whose coin and buff labels already show
        // the new values.
        Click(Online + "root/cancelbtn");
        EngineLoop.Step(2);
        Assert.Null(View("prefab_ui_onlinepanel"));
        Assert.True(GameObject.Find(Root + "prefab_ui_colonypanel").GetComponent<Canvas>().enabled);
        Assert.Equal("600", TextAt(Hub + "root/topright/coin/coinvalue"));
        Assert.Equal("3", TextAt(Hub + "root/topright/buffgrid/buff2/level"));
    }

    [Fact]
    public void OnlineRewardsLockedOrClaimedAreRefused()
    {
        // 20 minutes played: reward 0 is unlocked but already claimed, 1-3 are still locked.
        OpenHub(() =>
        {
            ES3.Save("SpaceEssence", 100);
            // 1140 seconds plus the 60 since PlayTime make 1200. Reward 0 is saved as claimed, so
            // nothing is claimable.
            ES3.Save("OnlineTime", 1140);
            ES3.Save("PlayTime", DateTime.Now.AddSeconds(-60));
            ES3.Save("OnlineReward", new[] { true, false, false, false });
        });
        Click(Hub + "root/topright/onlinerewardbtn");
        EngineLoop.Step(2);
        Assert.True(Active(Online + "root/reward/reward0/got"));
        // No mark is shown: reward 0 shows got instead, and rewards 1 to 3 are locked.
        for (int i = 0; i < 4; i++) Assert.False(Active(Online + "root/reward/reward" + i + "/mark"));
        // Both confirm and the ad button are pressed, and the checks below show that neither
        // claims a locked or claimed reward.
        Click(Online + "btns/confirmbtn");
        Click(Online + "btns/adbtn");
        EngineLoop.Step(60);
        Assert.Equal(new[] { true, false, false, false }, ES3.Load<bool[]>("OnlineReward"));
        Assert.Equal(100, ES3.Load<int>("SpaceEssence"));
        // AdventureLv 1 to 3 are the levels that rewards 0 to 2 would raise, and all of them stay
        // 0.
        for (int i = 1; i < 4; i++) Assert.Equal(0, ES3.Load<int>(Datas.AdventureLv[i]));
    }

    [Fact]
    public void FreeSpaceEssenceIsFreeOncePerDayThenByAd()
    {
        // With no FreeSpaceEssence saved, the free claim is available, which the get sign shows.
        OpenHub(() => ES3.Save("SpaceEssence", 100));
        Click(Hub + "root/topright/freecoinbtn");
        EngineLoop.Step(15);
        Assert.True(Active(Free + "root/adbtn/get"));

        // The free claim pays 500 at once without any step, taking the essence from 100 to 600.
        Click(Free + "root/adbtn");
        Assert.Equal(600, ES3.Load<int>("SpaceEssence"));
        // Claiming clears both the GameManager flag in memory and its saved copy.
        Assert.False(GameManager.Instance.FreeSpaceEssence);
        Assert.False(ES3.Load<bool>("FreeSpaceEssence"));
        Assert.False(Active(Free + "root/adbtn/get"));
        // The hub's coin label updates even while the free screen is open over it.
        Assert.Equal("600", TextAt(Hub + "root/topright/coin/coinvalue"));

        // The free claim is spent: the next one plays the reward video, which sends the burst.
        Click(Free + "root/adbtn");
        // The ad path also pays 500 at once, from 600 to 1100, and spawns fx_ui_gainsth under the
        // free panel.
        Assert.Equal(1100, ES3.Load<int>("SpaceEssence"));
        Assert.NotNull(GameObject.Find(Free + "fx_ui_gainsth"));

        // After cancel the panel is gone and input is no longer blocked.
        Click(Free + "root/cancelbtn");
        EngineLoop.Step(15);
        Assert.Null(View("prefab_ui_freespaceessencepanel"));
        Assert.False(InputManager.InputBlock);
    }

    [Fact]
    public void FreeSpaceEssenceSpentTodayStaysSpentUntilTheNextDay()
    {
        // A saved false means today's free claim is already used.
        OpenHub(() => ES3.Save("FreeSpaceEssence", false));
        Click(Hub + "root/topright/freecoinbtn");
        EngineLoop.Step(15);
        Assert.False(Active(Free + "root/adbtn/get"));

        ResetEngine();
        // Setting LastPlayDay to yesterday's day of year makes the start count as a new day.
        // FreeSpaceEssence is still saved false, so it is this day check that brings the free
        // claim back.
        OpenHub(() => ES3.Save("LastPlayDay", DateTime.Now.AddDays(-1).DayOfYear));
        Click(Hub + "root/topright/freecoinbtn");
        EngineLoop.Step(15);
        Assert.True(Active(Free + "root/adbtn/get"));
    }

    [Fact]
    public void ModeConfirmSavesAndLoadsTheGame()
    {
        // GameMode starts at 1, yet easy is drawn at full alpha, and confirm saves 0 with Easy
        // difficulty, the selection the screen opened with.
        OpenHub(() => ES3.Save("GameMode", 1));
        // The mode screen is opened directly through UIManager rather than by a click.
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Mode);
        EngineLoop.Step(15);
        Assert.Equal(1f, Alpha(Mode + "root/difficulty/easy"));
        // Listening starts once the screen is up and stops right after confirm, so only events
        // sent by the confirm click are recorded.
        var events = new GameEvents();
        events.MMEventStartListening<MMGameEvent>();

        Click(Mode + "root/btns/confirmbtn");
        events.MMEventStopListening<MMGameEvent>();
        Assert.Contains("Save", events.Names);
        Assert.Equal(0, ES3.Load<int>("GameMode"));
        Assert.Equal(GameDifficulty.GameDifficulty_Easy, GameManager.Instance.GameDifficulty);
        // The assertion fails if scene_game is not reached within 1000 steps.
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_game", 1000));
        EngineLoop.Step(5);
        Assert.Null(View("prefab_ui_modepanel"));
        Assert.Null(View("prefab_ui_colonypanel"));
    }

    [Fact]
    public void ModeRefusesHardUntilUnlockedAndTheSecondChapter()
    {
        // No save is seeded here, so HardModeUnlcok is unset and hard is locked.
        OpenHub();
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Mode);
        EngineLoop.Step(15);
        Assert.True(Active(Mode + "root/difficulty/hard/lock"));
        // A click on locked hard changes nothing: hard stays dimmed at 0.3 and easy stays at 1.
        Click(Mode + "root/difficulty/hard");
        Assert.Equal(0.3f, Alpha(Mode + "root/difficulty/hard"));
        Assert.Equal(1f, Alpha(Mode + "root/difficulty/easy"));

        // The key is saved while the screen is already open, and the next click honours it, so the
        // unlock is read at click time.
        ES3.Save("HardModeUnlcok", true);
        // Now the selection swaps: hard goes to full alpha and easy is dimmed.
        Click(Mode + "root/difficulty/hard");
        Assert.Equal(1f, Alpha(Mode + "root/difficulty/hard"));
        Assert.Equal(0.3f, Alpha(Mode + "root/difficulty/easy"));

        // Chapter 2 cannot be started yet.
        Click(Mode + "root/arrow/right");
        // Thirty steps cover the move to chapter 2, after which only the left arrow is shown.
        EngineLoop.Step(30);
        Assert.True(Active(Mode + "root/arrow/left"));
        Assert.False(Active(Mode + "root/arrow/right"));
        // Confirm on chapter 2 loads nothing: the scene stays scene_colony and the mode panel
        // remains.
        Click(Mode + "root/btns/confirmbtn");
        EngineLoop.Step(30);
        Assert.Equal("scene_colony", SceneName);
        Assert.NotNull(View("prefab_ui_modepanel"));
    }
}
