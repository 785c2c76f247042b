using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The screens that open during a run: pause, respawn, defeat, victory, the room and level
/// rewards, the lucky wheel's free key, free coins and health.</summary>
public class InRunScreenTests : CombatTest
{
    const string Ui = "UIRoot/CanvasRoot/";
    const string Pause = Ui + "prefab_ui_pausepanel/";
    const string Respawn = Ui + "prefab_ui_respawnpanel/root/";
    const string Defeat = Ui + "prefab_ui_defeatpanel/";
    const string Victory = Ui + "prefab_ui_victorypanel/";
    const string RoomReward = Ui + "prefab_ui_roomrewardpanel/bottom/";
    const string LevelReward = Ui + "prefab_ui_levelrewardpanel/root/";

    /// <summary>The object at a hierarchy path below a screen, active or not.</summary>
    static GameObject At(string path)
    {
        var parts = path.Split('/');
        return GameObject.Find(string.Join("/", parts.Take(3))).transform.Find(string.Join("/", parts.Skip(3))).gameObject;
    }
    static string TextAt(string path) => At(path).GetComponent<Text>().text;
    static bool Shown(string path) => At(path).activeInHierarchy;
    static bool HudShown => GameObject.Find(Hud.TrimEnd('/')).GetComponent<Canvas>().enabled;
    static void WaitClosed(string view) => Assert.True(EngineLoop.StepUntil(() => View(view) == null, 200), view + " stays open");
    static void WaitOpen(string view) => Assert.True(EngineLoop.StepUntil(() => View(view) != null, 300), view + " does not open");
    static void WaitScene(string name) =>
        Assert.True(EngineLoop.StepUntil(() => SceneName == name && View("prefab_ui_loadingpanel") == null, 2000), name + " does not load");

    /// <summary>Health and armour carried over from the level before: the player dies of one hit.</summary>
    static void Frail() { ES3.Save("CurrentHealth", 2); ES3.Save("MaximumHealth", 6); ES3.Save("CurrentArmor", 0); ES3.Save("MaximumArmor", 0); }

    /// <summary>Hits the player until dead (armour and its invulnerability first), then waits for the respawn screen.</summary>
    static void Die()
    {
        Assert.True(EngineLoop.StepUntil(() =>
        {
            Player.Health.Damage(1, Map.EnemyPrefabs[0].gameObject, 0f, 0f, false, false, false);
            return Player.Health.CurrentHealth <= 0;
        }, 1000));
        WaitOpen("prefab_ui_respawnpanel");
    }

    /// <summary>The player walks into a room (the engine would raise its trigger).</summary>
    static void Enter(TilemapTerrain area) => Touch(area, Player);

    static List<TilemapRoom> Rooms => GameObject.Find("TilemapManager/Rooms").GetComponentsInChildren<TilemapRoom>().ToList();

    /// <summary>Into the boss room; once its entrance is over the boss is killed.</summary>
    static void KillBoss()
    {
        Enter(Rooms.Single(r => r.tilemapRoomType == TilemapRoomType.TilemapRoomType_Boss));
        Assert.True(EngineLoop.StepUntil(() => LevelManager.Instance.Boss != null && Time.timeScale == 1, 400));
        EngineLoop.Step(5);
        LevelManager.Instance.Boss.Health.Kill(Player.gameObject);
    }

    /// <summary>Waits for the tally to end (the ad button shows), checks each part of the reward against its
    /// rate and returns the reward.</summary>
    static int Tally(string view, int rooms, int bosses, int artifacts)
    {
        Assert.True(EngineLoop.StepUntil(() => Shown(view + "btns/ad"), 1000));
        int Part(string name, int count, int min, int max)
        {
            int score = int.Parse(TextAt(view + "main/score/" + name + "/score"));
            Assert.Equal(count.ToString(), TextAt(view + "main/score/" + name + "/value"));
            Assert.InRange(score, count * min, count * max);
            Assert.Equal(0, score % Math.Max(1, count));
            return score;
        }
        return Part("room", rooms, 22, 33) + Part("boss", bosses, 4, 6) + Part("artifact", artifacts, 2, 3);
    }

    [Fact]
    public void PauseResumesTogglesTheSoundAndQuitsToTheTitleOnceConfirmed()
    {
        StartRun();
        Click(Hud + "topright/pause");
        WaitOpen("prefab_ui_pausepanel");
        Assert.Equal(0, Time.timeScale);
        Assert.False(HudShown);
        Assert.Equal(((CharacterData)Player.Data).Name, TextAt(Pause + "character/characterinfo/charactername"));
        Assert.Equal(WeaponManager.GetWeaponData(1).ItemName, TextAt(Pause + "bag/weaponinfo/weaponname"));

        // The sound switch turns music and effects off and on.
        bool on = SoundManager.Instance.Settings.MusicOn;
        Click(Pause + "topright/sfxbtn");
        Assert.Equal(!on, SoundManager.Instance.Settings.MusicOn);
        Assert.Equal(on ? "OFF" : "ON", TextAt(Pause + "topright/sfxbtn/trigger"));

        // Resume: the game runs again and the HUD is back.
        Click(Pause + "bottomright/restorebtn");
        WaitClosed("prefab_ui_pausepanel");
        Assert.Equal(1, Time.timeScale);
        Assert.True(HudShown);

        // Quit asks first; confirmed, the run is saved and the title screen opens.
        GameManager.Instance.PassRoomCount = 3;
        Click(Hud + "topright/pause");
        WaitOpen("prefab_ui_pausepanel");
        Click(Pause + "bottomright/exitbtn");
        Assert.NotNull(View("prefab_ui_subpanel"));
        Click(Ui + "prefab_ui_subpanel/btns/confirmbtn");
        WaitScene("scene_logo");
        Assert.NotNull(View("prefab_ui_logopanel"));
        Assert.Null(View("prefab_ui_pausepanel"));
        Assert.Equal(3, ES3.Load<int>("PassRoomCount"));
        Assert.Equal(1, Time.timeScale);
        AssertNoErrors();
    }

    [Fact]
    public void RespawnRevivesByVideoSendsTheShortToFreeEssenceAndCancelOpensDefeat()
    {
        StartRun(() => { Frail(); ES3.Save("SpaceEssence", 100); ES3.Save(Datas.AdventureLv[3], 1); });
        GameManager.Instance.AdRespawnTimes = 1;
        Main.AddItem("coin", 7);

        // One revive by video is left: it is spent and the player is back.
        Die();
        Assert.Equal("次数(1 / 3)", TextAt(Respawn + "bottom/adrespawnbtn/num"));
        int videos = GameManager.Instance.AdPlayTimes;
        Click(Respawn + "bottom/adrespawnbtn");
        WaitClosed("prefab_ui_respawnpanel");
        Assert.True(Player.gameObject.activeSelf);
        Assert.Equal((0, videos + 1), (GameManager.Instance.AdRespawnTimes, GameManager.Instance.AdPlayTimes));

        // Next death: no video revive left, and 100 space essence are short of 500.
        Seconds(2.1f);
        Die();
        Assert.False(Shown(Respawn + "bottom/adrespawnbtn"));
        Click(Respawn + "bottom/respawnbtn");
        Assert.NotNull(View("prefab_ui_freespaceessencepanel"));
        Assert.Equal(100, ES3.Load<int>("SpaceEssence"));
        Assert.False(Player.gameObject.activeSelf);
        // The free essence shows on the respawn screen; the HUD keeps the run's coins.
        Click(Ui + "prefab_ui_freespaceessencepanel/root/adbtn");
        Assert.Equal(600, ES3.Load<int>("SpaceEssence"));
        Assert.Equal("600", TextAt(Respawn + "topright/coin/coinvalue"));
        Assert.Equal("7", TextAt(Hud + "topright/coin/coinvalue"));
        Click(Ui + "prefab_ui_freespaceessencepanel/root/cancelbtn");
        WaitClosed("prefab_ui_freespaceessencepanel");

        Click(Respawn + "bottom/cancelbtn");
        WaitClosed("prefab_ui_respawnpanel");
        Assert.NotNull(View("prefab_ui_defeatpanel"));
        Assert.False(Player.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void DefeatSavesTheRewardDoublesItByVideoAndRestartsOrQuits()
    {
        StartRun(() => { Frail(); ES3.Save("SpaceEssence", 1000); });
        GameManager.Instance.PassRoomCount = 3;
        GameManager.Instance.DefeatBossCount = 1;
        ArtifactManager.Get().Content.Add(ArtifactObserver.ArtifactsList[0].data);
        Die();
        Click(Respawn + "bottom/cancelbtn");
        WaitOpen("prefab_ui_defeatpanel");

        // Rooms, bosses and artifacts at their rates, saved at once; the video doubles the reward.
        int reward = Tally(Defeat, 3, 1, 1);
        Assert.Equal(1000 + reward, ES3.Load<int>("SpaceEssence"));
        Assert.Equal((1000 + reward).ToString(), TextAt(Defeat + "main/score/total/score"));
        Click(Defeat + "btns/ad");
        Assert.Equal(1000 + 2 * reward, ES3.Load<int>("SpaceEssence"));
        EngineLoop.Step(15);
        Assert.Equal((1000 + 2 * reward).ToString(), TextAt(Defeat + "main/score/total/score"));
        Assert.False(Shown(Defeat + "btns/ad"));

        // Restart: a new run from the first level.
        Click(Defeat + "btns/cancelbtn");
        WaitScene("scene_game");
        EngineLoop.Step(2);
        Assert.Equal(1, Map.CurrentTotalLevel);
        Assert.Equal(0, GameManager.Instance.PassRoomCount);
        Assert.NotNull(View("prefab_ui_gamepanel"));
        Assert.Null(View("prefab_ui_defeatpanel"));
        // Its intro ends in the lucky wheel's offer, turned down.
        WaitOpen("prefab_ui_luckywheelpanel");
        Click(Ui + "prefab_ui_luckywheelpanel/top/backbtn");
        WaitClosed("prefab_ui_luckywheelpanel");

        // Dead again, quit: back to the colony.
        Die();
        Click(Respawn + "bottom/cancelbtn");
        WaitOpen("prefab_ui_defeatpanel");
        Click(Defeat + "btns/confirmbtn");
        WaitScene("scene_colony");
        Assert.Null(View("prefab_ui_defeatpanel"));
        AssertNoErrors();
    }

    [Fact]
    public void TheLastBossOpensVictoryWhichUnlocksTheHardModeAndPays()
    {
        // Level 3 of world 5, the fifteenth and last level.
        StartRun(() =>
        {
            ES3.Save("CurrentWorld", 5); ES3.Save("CurrentLevel", 3); ES3.Save("CurrentScene", 2);
            ES3.Save("CurrentBuildScene", new[] { 0, 3, 1, 4, 2 });
            ES3.Save("SpaceEssence", 1000); ES3.Save("HardModeUnlcok", false);
        });
        Assert.Equal(15, Map.CurrentTotalLevel);
        GameManager.Instance.PassRoomCount = 4;
        KillBoss();
        WaitOpen("prefab_ui_victorypanel");
        Assert.Null(View("prefab_ui_levelrewardpanel"));
        Assert.True(ES3.Load<bool>("HardModeUnlcok"));
        Assert.Equal("5-3", TextAt(Victory + "main/progress/level"));

        int reward = Tally(Victory, 4, 1, 0);
        Assert.Equal(1000 + reward, ES3.Load<int>("SpaceEssence"));
        Click(Victory + "btns/ad");
        Assert.Equal(1000 + 2 * reward, ES3.Load<int>("SpaceEssence"));

        Click(Victory + "btns/confirmbtn");
        WaitScene("scene_colony");
        Assert.Null(View("prefab_ui_victorypanel"));
        AssertNoErrors();
    }

    /// <summary>Kills every enemy the room spawned, as the player's shots would.</summary>
    static void ClearRoom(TilemapNormalRoom room)
    {
        Enter(room);
        Assert.True(EngineLoop.StepUntil(() => EnemyManager.Get().EnemyList.Count == room.enemyCount && room.enemyCount > 0, 500));
        EngineLoop.Step();
        foreach (var enemy in EnemyManager.Get().EnemyList.ToList()) enemy.Health.Kill(Player.gameObject);
    }

    /// <summary>Two more rooms cleared: the second one's room-clear effect leads to the reward.</summary>
    static void EarnRoomReward(int first)
    {
        ClearRoom((TilemapNormalRoom)Map.BattleRooms[first]);
        ClearRoom((TilemapNormalRoom)Map.BattleRooms[first + 1]);
        WaitOpen("prefab_ui_roomrewardpanel");
    }

    [Fact]
    public void TheRoomRewardSellsArtifactsAtTheDiscountAndPaysForTheVideoOrACancel()
    {
        StartRun();
        Player.CharacterArtifact.ShopDiscount = 0.8f;
        using var events = new Events();
        EarnRoomReward(0);
        Assert.False(HudShown);

        // Three unlocked artifacts not owned, each priced at 80%.
        var view = GameObject.Find(Ui + "prefab_ui_roomrewardpanel").GetComponent<RoomRewardView>();
        var artifacts = Field<List<ArtifactData>>(view, "artifacts");
        Assert.Equal(3, artifacts.Distinct().Count());
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(artifacts[i].ItemName, TextAt(RoomReward + "grid/item" + (i + 1) + "/prefab_ui_card/name"));
            Assert.Equal(Mathf.RoundToInt(artifacts[i].Price * 0.8f).ToString(), TextAt(RoomReward + "grid/item" + (i + 1) + "/num"));
        }
        // The second card chosen; without coins it is not sold.
        Click(RoomReward + "grid/item2/prefab_ui_card/base");
        Assert.Equal(TextAt(RoomReward + "grid/item2/num"), TextAt(RoomReward + "selectbtn/value"));
        Click(RoomReward + "selectbtn");
        Assert.NotNull(View("prefab_ui_roomrewardpanel"));
        Assert.DoesNotContain(artifacts[1], ArtifactManager.Get().Content);

        // The video gives 100 coins, which buy it.
        Click(RoomReward + "adbtn");
        Assert.Equal(100, Main.GetQuantity("coin"));
        Assert.Equal("100", TextAt(RoomReward + "coin/coinvalue"));
        int price = Mathf.RoundToInt(artifacts[1].Price * 0.8f);
        Click(RoomReward + "selectbtn");
        Assert.Equal(100 - price, Main.GetQuantity("coin"));
        Assert.Contains(artifacts[1], ArtifactManager.Get().Content);
        WaitClosed("prefab_ui_roomrewardpanel");
        Assert.Contains("UnlockDoors", events.Raised);
        Assert.True(HudShown);

        // The next two rooms earn the second reward; cancelled, it gives 10 coins.
        events.Raised.Clear();
        EarnRoomReward(2);
        Click(RoomReward + "cancelbtn");
        Assert.Equal(110 - price, Main.GetQuantity("coin"));
        WaitClosed("prefab_ui_roomrewardpanel");
        Assert.Contains("UnlockDoors", events.Raised);
        AssertNoErrors();
    }

    [Fact]
    public void ALevelsBossOpensTheLevelRewardWhoseCardIsTakenAfterItsVideo()
    {
        StartRun(() => { ES3.Save("CurrentLevel", 3); ES3.Save("CurrentScene", 5); ES3.Save("CurrentBuildScene", new[] { 5, 0, 0, 0, 0 }); }, seed: 6);
        KillBoss();
        WaitOpen("prefab_ui_levelrewardpanel");

        // Three cards (new weapon, second skill, full health or ammo): here full health, a skill
        // and full ammo.
        string Card(int i, string part) => TextAt(LevelReward + "bottom/Grid/card" + i + "/" + part);
        Assert.Equal(new[] { "血量回满", "必杀技能", "弹药回满" }, Enumerable.Range(1, 3).Select(i => Card(i, "info")));
        Assert.Equal(ArtifactObserver.ArtifactsList[67].data.ItemName, Card(1, "name"));
        var skill = SkillManager.SkillData2List.First(s => s.ItemName == Card(2, "name"));
        Assert.Equal(ArtifactObserver.ArtifactsList[69].data.ItemName, Card(3, "name"));

        // The skill, taken once its video is watched, becomes the second skill; a second card is not given.
        int videos = GameManager.Instance.AdPlayTimes;
        Click(LevelReward + "bottom/Grid/card2/base1");
        Assert.Equal((skill.ItemID, videos + 1), (ES3.Load<int>("Skill2"), GameManager.Instance.AdPlayTimes));
        Click(LevelReward + "bottom/Grid/card3/base1");
        Assert.Equal(videos + 1, GameManager.Instance.AdPlayTimes);

        // Closing saves and goes on to the next level.
        Assert.True(EngineLoop.StepUntil(() => SceneName == "scene_game" && Map != null && Map.CurrentTotalLevel == 4, 2000));
        WaitScene("scene_game");
        EngineLoop.Step(2);
        Assert.Equal((2, 1), (ES3.Load<int>("CurrentWorld"), ES3.Load<int>("CurrentLevel")));
        Assert.Null(View("prefab_ui_levelrewardpanel"));
        Assert.Equal(skill.ItemID, ES3.Load<int>("Skill2"));
        AssertNoErrors();
    }

    [Fact]
    public void TheLuckyWheelWithoutAKeyOffersAFreeKeyThatTheRollSpends()
    {
        StartRun();
        const string Wheel = Ui + "prefab_ui_luckywheelpanel/";
        Click(Hud + "bottomright/luckywheel");
        WaitOpen("prefab_ui_luckywheelpanel");

        // No key: the roll opens the free-key screen, whose video gives one.
        Click(Wheel + "center/rollbtn");
        Assert.NotNull(View("prefab_ui_freekeypanel"));
        Assert.Equal("x0", TextAt(Wheel + "top/key/value"));
        Click(Ui + "prefab_ui_freekeypanel/root/adbtn");
        Assert.Equal(1, Main.GetQuantity("key"));
        Assert.Equal("x1", TextAt(Wheel + "top/key/value"));
        Click(Ui + "prefab_ui_freekeypanel/root/cancelbtn");
        WaitClosed("prefab_ui_freekeypanel");

        // The roll spends it and the wheel turns.
        Click(Wheel + "center/rollbtn");
        Assert.Equal(0, Main.GetQuantity("key"));
        Assert.Equal("x0", TextAt(Wheel + "top/key/value"));
        Assert.Null(View("prefab_ui_freekeypanel"));
        AssertNoErrors();
    }

    [Fact]
    public void FreeCoinsAndHealthGiveCoinsByVideoAndTheHealCostsAHundredMoreEachTime()
    {
        // A level with a shop (world 2), the player hurt.
        StartRun(() => { ES3.Save("CurrentWorld", 2); Frail(); }, seed: 376);
        const string FreeHp = Ui + "prefab_ui_freehppanel/root/";
        const string FreeCoin = Ui + "prefab_ui_freecoinpanel/root/";

        // The shop without coins: the free-coin screen, whose video gives 100.
        var shop = UnityEngine.Object.FindObjectOfType<PropShop>();
        Enter(Rooms.Single(r => r.tilemapRoomType == TilemapRoomType.TilemapRoomType_Donation));
        Touch(shop, Player);
        EngineLoop.Step();
        Click(Hud + "bottomright/pickup");
        WaitOpen("prefab_ui_freecoinpanel");
        Assert.Equal(0, Time.timeScale);
        Click(FreeCoin + "adbtn");
        Assert.Equal(100, Main.GetQuantity("coin"));
        Assert.Equal("100", TextAt(FreeCoin + "coin/value"));
        Click(FreeCoin + "cancelbtn");
        WaitClosed("prefab_ui_freecoinpanel");
        Assert.Equal(1, Time.timeScale);
        Assert.True(HudShown);
        Main.UseItem("coin", 100);

        // The heal costs 100 at first: refused without coins, bought after the video.
        Click(Hud + "bottomright/grid/freehp");
        WaitOpen("prefab_ui_freehppanel");
        Assert.Equal("100", TextAt(FreeHp + "hpbtn/value"));
        Click(FreeHp + "hpbtn");
        Assert.Equal("金币不足!", TextAt(FreeHp + "tips"));
        Assert.Equal(2, Player.Health.CurrentHealth);
        Click(FreeHp + "adbtn");
        Assert.Equal(100, Main.GetQuantity("coin"));
        Click(FreeHp + "hpbtn");
        Assert.Equal((6, 0, 1), (Player.Health.CurrentHealth, Main.GetQuantity("coin"), GameManager.Instance.FreeHpUseTimes));
        WaitClosed("prefab_ui_freehppanel");
        Assert.Equal(1, Time.timeScale);

        // The next heal costs 200.
        Click(Hud + "bottomright/grid/freehp");
        WaitOpen("prefab_ui_freehppanel");
        Assert.Equal("200", TextAt(FreeHp + "hpbtn/value"));
        AssertNoErrors();
    }
}
