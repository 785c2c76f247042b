/*
 * Drives the colony hub's character and skin screens by clicking scene paths and stepping the
 * engine loop. It then checks the saved ES3 keys, GameManager's ids, the player clone's name and
 * which buttons are shown. Each test seeds the save through OpenHub's callback and reaches a
 * screen either by talking to a stand or NPC or through the circle menu. Essence is always read
 * back from the save, so each expected balance is the opening value minus the price shown on the
 * button.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The character screen (hub button and character stands) and the skin screen (circle menu and
/// the fitting-room NPC), with their Hp and Armor icons.</summary>
public class CharacterSkinTests : GameTest
{
    /// <summary>
    /// Each path ends in '/' so a child path can be appended directly.
    /// </summary>
    const string Hub = "UIRoot/CanvasRoot/prefab_ui_colonypanel/";
    const string Char = "UIRoot/CanvasRoot/prefab_ui_characterpanel/";
    const string Skin = "UIRoot/CanvasRoot/prefab_ui_skinpanel/";

    static ColonyManager Colony => ColonyManager.Instance;
    /// <summary>
    /// TextAt throws when the path does not resolve, while Shown turns a missing object into false,
    /// so button visibility is checked with Shown.
    /// </summary>
    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;
    static bool Shown(string path) => GameObject.Find(path) != null;

    /// <summary>The colony with the hub open and the offline screen claimed and closed; returns the
    /// space essence then held (the save's plus the offline reward).</summary>
    int OpenHub(System.Action save = null)
    {
        OpenColony(save);
        // The offline panel does not always appear, so it is confirmed only when present; either
        // way the hub must end with it closed.
        if (View("prefab_ui_offlinepanel") != null) Click("UIRoot/CanvasRoot/prefab_ui_offlinepanel/btns/confirmbtn");
        EngineLoop.Step(30);
        Assert.Null(View("prefab_ui_offlinepanel"));
        return Essence;
    }

    static int Essence => ES3.Load<int>("SpaceEssence");

    /// <summary>The player steps into an object's trigger (the physics stand-in raises none) and presses pick-up.
    /// The player prefabs have no Collider2D yet, so one is added.</summary>
    static void TalkTo(GameObject target)
    {
        var player = Colony.Player.GetComponent<Collider2D>();
        target.SendMessage("OnTriggerEnter2D", player);
        Click(Hub + "root/bottomright/pickup");
        // The 30 steps let the opened panel settle before the caller reads it.
        EngineLoop.Step(30);
    }

    static void SaveSkinUnlock(int flat)
    {
        // Loads the whole unlock array, sets one flat index and saves it back. The key must
        // already be in the save, since ES3.Load without a default throws on a missing key.
        var list = ES3.Load<bool[]>("CharacterSkinUnlock");
        list[flat] = true;
        ES3.Save("CharacterSkinUnlock", list);
    }

    void OpenSkinFromCircle()
    {
        Click(Hub + "root/bottomright/circle");
        EngineLoop.Step(20);
        Click(Hub + "circle/root/btns/skinbtn");
        EngineLoop.Step(30);
        Assert.NotNull(View("prefab_ui_skinpanel"));
    }

    [Fact]
    public void UnlockingACharacterAtItsStandSpendsEssenceAndOpensItsWeaponWiki()
    {
        // 6000 covers the 5000 unlock price checked below; stand 1 is the second character.
        var essence = OpenHub(() => ES3.Save("SpaceEssence", 6000));
        TalkTo(Colony.CharacterRoot[1].gameObject);
        Assert.NotNull(View("prefab_ui_characterpanel"));
        Assert.Equal("狙击手", TextAt(Char + "center/name"));
        Assert.Equal("5000", TextAt(Char + "bottomright/unlockbtn/value"));
        Assert.True(Shown(Char + "bottomright/adbtn"));
        Assert.False(Shown(Char + "bottomright/selectbtn"));

        Click(Char + "bottomright/unlockbtn");
        Assert.Equal(essence - 5000, Essence);
        // Unlocking writes that character's own unlock key, adds weapon 26 to the wiki list,
        // starts the stand's animator and swaps the unlock and ad buttons for the select button.
        Assert.True(ES3.Load<bool>(Datas.CharacterUnlock[1]));
        Assert.Contains(26, ES3.Load<int[]>("WeaponWikiList"));
        Assert.True(Colony.CharacterRoot[1].animator.enabled);
        Assert.Equal((essence - 5000).ToString(), TextAt(Hub + "root/topright/coin/coinvalue"));
        Assert.True(Shown(Char + "bottomright/selectbtn"));
        Assert.False(Shown(Char + "bottomright/unlockbtn"));
        Assert.False(Shown(Char + "bottomright/adbtn"));
    }

    [Fact]
    public void UpgradingTheCharacterFromTheHubRaisesItsLevelAndItsWeaponWiki()
    {
        // 7000 pays exactly two upgrades: 2000 for level 1 to 2, then 5000 for level 2 to 3, after
        // which the button asks 12000.
        var essence = OpenHub(() => ES3.Save("SpaceEssence", 7000));
        Click(Hub + "root/topleft/characterbtn");
        EngineLoop.Step(30);
        Assert.Equal("突击兵", TextAt(Char + "center/name"));
        // Hp 6 is three heart icons, Armor 1 one armour icon.
        var hp = GameObject.Find(Char + "center/hp").transform;
        Assert.Equal(3, hp.GetComponentsInChildren<HpView>().Length);
        Assert.Single(hp.GetComponentsInChildren<ArmorView>());
        Assert.Equal("2000", TextAt(Char + "bottomright/upgradebtn/value"));

        Click(Char + "bottomright/upgradebtn");
        Click(Char + "bottomright/upgradebtn");
        Assert.Equal(3, ES3.Load<int>(Datas.CharacterLv[0]));
        Assert.Equal(essence - 7000, Essence);
        Assert.Equal("等级 3", TextAt(Char + "center/level"));
        Assert.Equal("12000", TextAt(Char + "bottomright/upgradebtn/value"));
        Assert.Contains(32, ES3.Load<int[]>("WeaponWikiList"));
        Assert.Contains(33, ES3.Load<int[]>("WeaponWikiList"));
    }

    [Fact]
    public void UpgradeIsRefusedAtLevelFiveAndForALockedCharacter()
    {
        // Character 0 starts at level 5, the cap, with ample essence, so a refusal cannot come
        // from a short balance.
        var essence = OpenHub(() =>
        {
            ES3.Save("SpaceEssence", 50000);
            ES3.Save(Datas.CharacterLv[0], 5);
        });
        Click(Hub + "root/topleft/characterbtn");
        EngineLoop.Step(30);
        Click(Char + "bottomright/upgradebtn");
        Assert.Equal(5, ES3.Load<int>(Datas.CharacterLv[0]));
        Assert.Equal(essence, Essence);

        Click(Char + "center/cancelbtn");
        // Closing plays out over frames, so the loop steps until the panel is gone, at most 200
        // steps.
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_characterpanel") == null, 200));
        // Stand 2 is locked in the default save, so its upgrade is refused and its level stays 1.
        TalkTo(Colony.CharacterRoot[2].gameObject);
        Click(Char + "bottomright/upgradebtn");
        Assert.Equal(1, ES3.Load<int>(Datas.CharacterLv[2]));
        Assert.Equal(essence, Essence);
    }

    [Fact]
    public void SelectingAnUnlockedCharacterReplacesThePlayer()
    {
        OpenHub(() => ES3.Save(Datas.CharacterUnlock[1], true));
        TalkTo(Colony.CharacterRoot[1].gameObject);
        Click(Char + "bottomright/selectbtn");
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_characterpanel") == null, 200));
        EngineLoop.Step();

        // Stand 1 maps to CharacterId 2, and the player clone is named
        // prefab_player_<character>_<skin>, here skin 0. Only one Character remains, so the old
        // player is gone.
        Assert.Equal(2, ES3.Load<int>("CharacterId"));
        Assert.Equal(2, GameManager.Instance.CharacterId);
        Assert.Equal("prefab_player_2_0(Clone)", Colony.Player.name);
        Assert.Single(Object.FindObjectsOfType<Character>());
        // The chosen character's stand hides, while stand 0, the previous player's, shows again.
        Assert.False(Colony.CharacterRoot[1].gameObject.activeSelf);
        Assert.True(Colony.CharacterRoot[0].gameObject.activeSelf);
        Assert.True(Shown(Hub + "root/topleft/characterbtn/character/icon2"));
        Assert.False(InputManager.InputBlock);
        Assert.True(Colony.Player.Controller.FreeMovement);
    }

    [Fact]
    public void TryingALockedCharacterByAdPlaysItWithoutUnlockingIt()
    {
        OpenHub();
        TalkTo(Colony.CharacterRoot[2].gameObject);
        Click(Char + "bottomright/adbtn");
        EngineLoop.Step();

        // The ad trial saves TemporaryCharacterId 3 for stand 2 and spawns that character;
        // CharacterId and the unlock flag stay as they were.
        Assert.Equal(3, ES3.Load<int>("TemporaryCharacterId"));
        Assert.Equal(1, ES3.Load<int>("CharacterId"));
        Assert.False(ES3.Load<bool>(Datas.CharacterUnlock[2]));
        Assert.Equal("prefab_player_3_0(Clone)", Colony.Player.name);
        Assert.False(Shown(Char + "bottomright/adbtn"));
    }

    [Fact]
    public void BuyingASkinFromTheCircleMenuSpendsEssence()
    {
        var essence = OpenHub(() => ES3.Save("SpaceEssence", 5000));
        OpenSkinFromCircle();
        // skin2 is skin index 1; 5000 covers its 3000 price, and both the skin panel's and the
        // hub's coin texts must follow the new balance.
        Assert.Equal(essence.ToString(), TextAt(Skin + "root/coin/coinvalue"));
        Click(Skin + "root/info/skin2");
        Assert.Equal("3000", TextAt(Skin + "root/buybtn/value"));

        Click(Skin + "root/buybtn");
        Assert.Equal(essence - 3000, Essence);
        Assert.True(ES3.Load<bool[]>("CharacterSkinUnlock")[1]);
        Assert.Equal((essence - 3000).ToString(), TextAt(Skin + "root/coin/coinvalue"));
        Assert.Equal((essence - 3000).ToString(), TextAt(Hub + "root/topright/coin/coinvalue"));
        Assert.True(Shown(Skin + "root/selectbtn"));
        Assert.False(Shown(Skin + "root/buybtn"));
    }

    [Fact]
    public void SelectingASkinInTheFittingRoomWearsItAndClosingReturnsToTheHub()
    {
        // Flat index 1 is the entry that buying skin2 of the starting character sets, as the
        // circle-menu test shows.
        OpenHub(() => SaveSkinUnlock(1));
        // The fitting-room NPC of the colony scene (npc15).
        TalkTo(GameObject.Find("npc15"));
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_skinpanel") != null, 200));
        Assert.True(Colony.FittingRoom.GetBool("Use"));
        // While the fitting room is in use, the hub's canvas is disabled; closing the skin panel
        // enables it again.
        Assert.False(GameObject.Find(Hub.TrimEnd('/')).GetComponent<Canvas>().enabled);

        Click(Skin + "root/info/skin2");
        Click(Skin + "root/selectbtn");
        EngineLoop.Step();
        // CharacterSkinIndex keeps one skin index per entry; only the first entry, for character
        // 1, becomes 1.
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, ES3.Load<int[]>("CharacterSkinIndex"));
        Assert.Equal(1, GameManager.Instance.CharacterSkinId);
        Assert.Equal("prefab_player_1_1(Clone)", Colony.Player.name);
        Assert.True(Shown(Skin + "root/info/skin2/used"));
        Assert.False(Shown(Skin + "root/info/skin1/used"));

        Click(Skin + "root/backbtn");
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_skinpanel") == null, 200));
        Assert.False(Colony.FittingRoom.GetBool("Use"));
        Assert.True(GameObject.Find(Hub.TrimEnd('/')).GetComponent<Canvas>().enabled);
        // The input block may lift after the panel is gone, so it is awaited on its own.
        Assert.True(EngineLoop.StepUntil(() => !InputManager.InputBlock, 200));
        Assert.True(Colony.Player.Controller.FreeMovement);
    }

    [Fact]
    public void TryingASkinByAdWearsItForNowAndHidesTheAdForThatSkin()
    {
        OpenHub(() =>
        {
            ES3.Save(Datas.CharacterUnlock[1], true);
            // Character 2 is put in play, so a skin trial for it is allowed.
            ES3.Save("CharacterId", 2);
        });
        OpenSkinFromCircle();
        Click(Skin + "root/info/skin2");
        Click(Skin + "root/adbtn");
        EngineLoop.Step();

        // The trial sets TemporaryCharacterSkinId and spawns skin 1, while GameManager's saved
        // skin stays 0.
        Assert.Equal(1, ES3.Load<int>("TemporaryCharacterSkinId"));
        Assert.Equal(0, GameManager.Instance.CharacterSkinId);
        Assert.Equal("prefab_player_2_1(Clone)", Colony.Player.name);
        Assert.True(Shown(Skin + "root/info/skin2/used"));
        Assert.False(Shown(Skin + "root/adbtn"));
        // Coming back to the skin on trial offers no second trial.
        Click(Skin + "root/info/skin1");
        Click(Skin + "root/info/skin2");
        Assert.False(Shown(Skin + "root/adbtn"));
        Assert.True(Shown(Skin + "root/buybtn"));
    }

    [Fact]
    public void ASkinTrialIsRefusedForACharacterNotInPlay()
    {
        OpenHub(() => ES3.Save(Datas.CharacterUnlock[1], true));
        OpenSkinFromCircle();
        Click(Skin + "root/list/player2");
        Click(Skin + "root/info/skin2");
        Click(Skin + "root/adbtn");
        EngineLoop.Step();

        // Character 1 is in play but the player2 tab is selected, so the trial is refused. The
        // temporary id stays -1, and the player and the ad button are unchanged.
        Assert.Equal(-1, ES3.Load<int>("TemporaryCharacterSkinId"));
        Assert.Equal("prefab_player_1_0(Clone)", Colony.Player.name);
        Assert.True(Shown(Skin + "root/adbtn"));
    }
}
