/*
 * Opens each colony shop through the hub's circle menu on a seeded save and clicks its buy,
 * upgrade, ad or donate buttons. It then checks the ES3 keys, the wiki lists, the shop's texts and
 * which buttons stay active. Prices are checked by tracing the balance: each test seeds an amount
 * and asserts the remainder after each click. Most shops also have a test where the balance is one
 * short of the price, which must open the free-essence panel and save nothing; the skill shop
 * fades in a tip instead. Ad buttons never change the balance.
 */
using System;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The colony's shops, each opened from the hub's circle menu: temporary weapons and their
/// upgrades, temporary artifacts and their upgrades, the artifact donation, the extra properties and
/// the skill upgrades.</summary>
public class ColonyShopTests : GameTest
{
    /// <summary>
    /// Paths end in '/' so child names can be appended.
    /// </summary>
    const string Canvas = "UIRoot/CanvasRoot/";
    const string Hub = Canvas + "prefab_ui_colonypanel/";
    const string FreeSpaceEssence = "prefab_ui_freespaceessencepanel";

    static string TextAt(string path) => Program.FindPath(path).GetComponent<Text>().text;
    /// <summary>
    /// Active reads activeInHierarchy, and several tests expect false, so Program.FindPath has to
    /// resolve inactive objects as well.
    /// </summary>
    static bool Active(string path) => Program.FindPath(path).activeInHierarchy;
    static string Icon(string path) => Program.FindPath(path).GetComponent<Image>().sprite.name;
    static int Saved(string key) => ES3.Load<int>(key);

    /// <summary>The colony with the NPC unlocks the three artifact shops need, and the given save.</summary>
    void OpenColonyWithNpcs(Action save) => OpenColony(() =>
    {
        var npcs = ES3.Load<bool[]>("NpcUnlock");
        // NPCs 3, 8 and 10 are set before the test's own save runs, so that save can still change
        // them.
        npcs[3] = npcs[8] = npcs[10] = true;
        ES3.Save("NpcUnlock", npcs);
        save();
    });

    /// <summary>Opens the circle menu, clicks a shop's button and lets its opening tween play.</summary>
    static void OpenShop(string button)
    {
        Click(Hub + "root/bottomright/circle");
        Click(Hub + "circle/root/btns/" + button);
        EngineLoop.Step(15);
    }

    /// <summary>The back button plays the closing tween and puts the shop away.</summary>
    static void CloseShop(string panel)
    {
        Click(Canvas + panel + "/root/top/backbtn");
        EngineLoop.Step(20);
        Assert.Null(View(panel));
    }

    [Fact]
    public void TemporaryWeaponsUnlockForTheirPrice()
    {
        OpenColony(() => ES3.Save("SpaceEssence", 2500));
        OpenShop("temporaryweaponbtn");
        const string P = Canvas + "prefab_ui_temporaryweaponpanel/root/";
        // The heavy machine gun at level 1, the weapon LevelManager hands out.
        Assert.Equal("重机枪I", TextAt(P + "bottom/weapon8/text/title"));
        Assert.Equal("weapon_icon_36", Icon(P + "bottom/weapon8/iconbox/icon"));

        Click(P + "bottom/weapon8/buybtn");
        // 2500 - 1200 leaves 1300, and the hub's coin text follows.
        Assert.Equal(1300, Saved("SpaceEssence"));
        // weapon8 maps to TemporaryWeaponActived[0], weapon10 to [1] and weapon4 to [2].
        Assert.True(ES3.Load<bool>(Datas.TemporaryWeaponActived[0]));
        Assert.False(Active(P + "bottom/weapon8/buybtn"));
        Assert.True(Active(P + "bottom/weapon8/actived"));
        Assert.Equal("1300", TextAt(Hub + "root/topright/coin/coinvalue"));

        Click(P + "bottom/weapon4/buybtn");
        // The second 1200 leaves 100, and the shop's own coin text follows as well.
        Assert.Equal(100, Saved("SpaceEssence"));
        Assert.Equal("100", TextAt(P + "top/coin/coinvalue"));
        Assert.True(ES3.Load<bool>(Datas.TemporaryWeaponActived[2]));
        Assert.False(ES3.Load<bool>(Datas.TemporaryWeaponActived[1]));
        CloseShop("prefab_ui_temporaryweaponpanel");
    }

    [Fact]
    public void TemporaryWeaponShortOfEssenceOffersFreeEssence()
    {
        // 1199 is below the 1200 the other weapons cost; the click must open the free-essence
        // panel, spending and unlocking nothing.
        OpenColony(() => ES3.Save("SpaceEssence", 1199));
        OpenShop("temporaryweaponbtn");
        Click(Canvas + "prefab_ui_temporaryweaponpanel/root/bottom/weapon10/buybtn");
        Assert.NotNull(View(FreeSpaceEssence));
        Assert.Equal(1199, Saved("SpaceEssence"));
        Assert.False(ES3.Load<bool>(Datas.TemporaryWeaponActived[1]));
    }

    [Fact]
    public void TemporaryWeaponUpgradeRaisesTheLevelAtTheThresholds()
    {
        OpenColony(() =>
        {
            ES3.Save("SpaceEssence", 400);
            // Weapon 0 starts 5 short of its level-1 threshold of 50; weapon 2 sits at level 4, 10
            // short of 800.
            ES3.Save(Datas.TemporaryWeaponProgress[0], 45);
            ES3.Save(Datas.TemporaryWeaponLv[2], 4);
            ES3.Save(Datas.TemporaryWeaponProgress[2], 790);
        });
        OpenShop("temporaryweaponupgradebtn");
        const string P = Canvas + "prefab_ui_temporaryweaponupgradepanel/root/bottom/";
        Assert.Equal("45/50", TextAt(P + "weapon/text/expnum"));

        // 200 essence buys 10 progress: 55 passes level 1's 50 and 5 carries over.
        Click(P + "upgradebtn");
        Assert.Equal(200, Saved("SpaceEssence"));
        Assert.Equal(2, Saved(Datas.TemporaryWeaponLv[0]));
        Assert.Equal(5, Saved(Datas.TemporaryWeaponProgress[0]));
        Assert.Equal("重机枪II", TextAt(P + "weapon/text/grid/currentlevel"));
        Assert.Equal("重机枪III", TextAt(P + "weapon/text/grid/nextlevel"));
        // After the level-up, the bar shows the carried 5 against level 2's threshold of 200.
        Assert.Equal("5/200", TextAt(P + "weapon/text/expnum"));
        Assert.Equal("weapon_icon_37", Icon(P + "weapon/iconbox/icon"));

        // An ad gives 20: 810 passes level 4's 800, and level 5 is the cap.
        Click(P + "weapon4btn");
        // weapon4btn switches the panel to weapon 2, the slot the save set to level 4.
        Assert.Equal("790/800", TextAt(P + "weapon/text/expnum"));
        Click(P + "adbtn");
        Assert.Equal(5, Saved(Datas.TemporaryWeaponLv[2]));
        // The stored progress keeps the 10 past 800, but at the cap the bar shows 800/800 and both
        // upgrade buttons hide.
        Assert.Equal(10, Saved(Datas.TemporaryWeaponProgress[2]));
        Assert.Equal(200, Saved("SpaceEssence"));
        Assert.Equal("自动步枪V", TextAt(P + "weapon/text/grid/currentlevel"));
        Assert.Equal("800/800", TextAt(P + "weapon/text/expnum"));
        Assert.False(Active(P + "upgradebtn"));
        Assert.False(Active(P + "adbtn"));
        CloseShop("prefab_ui_temporaryweaponupgradepanel");
    }

    [Fact]
    public void TemporaryWeaponUpgradeShortOfEssenceOffersFreeEssence()
    {
        // 199 is one short of the 200 an upgrade costs, so progress must stay 0.
        OpenColony(() => ES3.Save("SpaceEssence", 199));
        OpenShop("temporaryweaponupgradebtn");
        Click(Canvas + "prefab_ui_temporaryweaponupgradepanel/root/bottom/upgradebtn");
        Assert.NotNull(View(FreeSpaceEssence));
        Assert.Equal(199, Saved("SpaceEssence"));
        Assert.Equal(0, Saved(Datas.TemporaryWeaponProgress[0]));
    }

    [Fact]
    public void TemporaryArtifactsActivateForEssenceOrTheDailyAd()
    {
        OpenColonyWithNpcs(() => ES3.Save("SpaceEssence", 1500));
        OpenShop("temporaryartifactbtn");
        const string P = Canvas + "prefab_ui_temporaryartifactpanel/root/bottom/";
        Assert.Equal("当前1颗电球", TextAt(P + "artifact71/text/current"));

        Click(P + "artifact71/buybtn");
        // 1500 - 1200 for artifact 71 leaves 300. Activating also adds 71 to ArtifactObserver's
        // wiki list and hides both its buy and ad buttons.
        Assert.Equal(300, Saved("SpaceEssence"));
        Assert.True(ES3.Load<bool>("TemporaryArtifact71Actived"));
        Assert.Contains(71, ArtifactObserver.artifactWikiList);
        Assert.True(Active(P + "artifact71/actived"));
        Assert.False(Active(P + "artifact71/buybtn"));
        Assert.False(Active(P + "artifact71/adbtn"));

        Click(P + "artifact72/adbtn");
        Assert.Equal(300, Saved("SpaceEssence"));
        Assert.True(ES3.Load<bool>("TemporaryArtifact72Actived"));
        // The ad activation costs nothing and stores today's day of the year under
        // TemporaryArtifact72Ad.
        Assert.Equal(DateTime.Now.DayOfYear, Saved("TemporaryArtifact72Ad"));
        Assert.Contains(72, ArtifactObserver.artifactWikiList);
        Assert.True(Active(P + "artifact72/actived"));
        Assert.False(Active(P + "artifact72/adbtn"));
        CloseShop("prefab_ui_temporaryartifactpanel");
    }

    [Fact]
    public void ArtifactShopsStayShutUntilTheirNpcsAreUnlocked()
    {
        OpenColony();
        Click(Hub + "root/bottomright/circle");
        // With the default NPC unlocks, each artifact button shows its tips child, and clicking it
        // opens no panel even after the tween time.
        foreach (var button in new[] { "temporaryartifactbtn", "temporaryartifactupgradebtn", "extraartifactbtn" })
        {
            Assert.True(Active(Hub + "circle/root/btns/" + button + "/tips"));
            Click(Hub + "circle/root/btns/" + button);
        }
        EngineLoop.Step(15);
        Assert.Null(View("prefab_ui_temporaryartifactpanel"));
        Assert.Null(View("prefab_ui_temporaryartifactupgradepanel"));
        Assert.Null(View("prefab_ui_extraartifactpanel"));
    }

    [Fact]
    public void TemporaryArtifactUpgradeDoublesThePriceUpToTheCaps()
    {
        OpenColonyWithNpcs(() =>
        {
            ES3.Save("SpaceEssence", 30000);
            ES3.Save("TemporaryArtifact71Lv", 5);
            ES3.Save("TemporaryArtifact72Lv", 3);
        });
        OpenShop("temporaryartifactupgradebtn");
        const string P = Canvas + "prefab_ui_temporaryartifactupgradepanel/root/bottom/";
        // 1200 x 2^(L-1); the info line tells what the next level brings.
        Assert.Equal("19200", TextAt(P + "artifact71/upgradebtn/value"));
        Assert.Equal("球状闪电 Lv.6", TextAt(P + "artifact71/grid/next"));
        Assert.Equal("增加至6颗电球", TextAt(P + "artifact71/grid/info"));
        Assert.Equal("4800", TextAt(P + "artifact72/upgradebtn/value"));
        Assert.Equal("增加至4面护盾", TextAt(P + "artifact72/grid/info"));

        Click(P + "artifact71/upgradebtn");
        // 30000 - 19200 = 10800. Level 6 is artifact 71's cap, so its upgrade button and
        // next-level line hide.
        Assert.Equal(10800, Saved("SpaceEssence"));
        Assert.Equal(6, Saved("TemporaryArtifact71Lv"));
        Assert.Equal("球状闪电 Lv.Max", TextAt(P + "artifact71/grid/current"));
        Assert.False(Active(P + "artifact71/upgradebtn"));
        Assert.False(Active(P + "artifact71/grid/next"));

        Click(P + "artifact72/upgradebtn");
        // 10800 - 4800 = 6000; artifact 72 caps at level 4, two levels below artifact 71.
        Assert.Equal(6000, Saved("SpaceEssence"));
        Assert.Equal(4, Saved("TemporaryArtifact72Lv"));
        Assert.Equal("环绕盾牌 Lv.Max", TextAt(P + "artifact72/grid/current"));
        Assert.False(Active(P + "artifact72/upgradebtn"));
        Assert.Equal("6000", TextAt(Hub + "root/topright/coin/coinvalue"));
        CloseShop("prefab_ui_temporaryartifactupgradepanel");
    }

    [Fact]
    public void TemporaryArtifactUpgradeShortOfEssenceOffersFreeEssence()
    {
        OpenColonyWithNpcs(() => ES3.Save("SpaceEssence", 1199));
        OpenShop("temporaryartifactupgradebtn");
        const string P = Canvas + "prefab_ui_temporaryartifactupgradepanel/root/bottom/";
        // At level 1 the price is 1200 x 2^0 = 1200, one more than the 1199 held.
        Assert.Equal("1200", TextAt(P + "artifact71/upgradebtn/value"));
        Assert.Equal("增加至2颗电球", TextAt(P + "artifact71/grid/info"));
        Click(P + "artifact71/upgradebtn");
        Assert.NotNull(View(FreeSpaceEssence));
        Assert.Equal(1199, Saved("SpaceEssence"));
        Assert.Equal(1, Saved("TemporaryArtifact71Lv"));
    }

    [Fact]
    public void ExtraArtifactDonationsUnlockTheWikiAtTheThresholds()
    {
        OpenColonyWithNpcs(() =>
        {
            ES3.Save("SpaceEssence", 2500);
            ES3.Save("ExtraArtifactProgress", 90);
        });
        OpenShop("extraartifactbtn");
        const string P = Canvas + "prefab_ui_extraartifactpanel/root/bottom/";
        Assert.DoesNotContain(74, ArtifactObserver.artifactWikiList);

        // 2000 essence donates 10: 100 opens the entries of 25 and 100, not that of 200.
        Click(P + "donatebtn");
        Assert.Equal(500, Saved("SpaceEssence"));
        Assert.Equal(100, Saved("ExtraArtifactProgress"));
        Assert.Equal("100", TextAt(P + "donate/num"));
        // The slider shows progress over the cap: 100 / 200 = 0.5.
        Assert.Equal(0.5f, Program.FindPath(P + "slider").GetComponent<Slider>().value);
        Assert.Contains(73, ArtifactObserver.artifactWikiList);
        Assert.Contains(74, ArtifactObserver.artifactWikiList);
        Assert.DoesNotContain(75, ArtifactObserver.artifactWikiList);

        // Ten ads of 10 reach the cap of 200: the last entry opens and both buttons go.
        for (int i = 0; i < 10; i++) Click(P + "adbtn");
        Assert.Equal(200, Saved("ExtraArtifactProgress"));
        // Ads add progress without touching the 500 left after the donation.
        Assert.Equal(500, Saved("SpaceEssence"));
        Assert.Contains(75, ArtifactObserver.artifactWikiList);
        Assert.False(Active(P + "donatebtn"));
        Assert.False(Active(P + "adbtn"));
        CloseShop("prefab_ui_extraartifactpanel");
    }

    [Fact]
    public void ExtraArtifactShortOfEssenceOffersFreeEssence()
    {
        // 1999 is one short of the 2000 a donation costs.
        OpenColonyWithNpcs(() => ES3.Save("SpaceEssence", 1999));
        OpenShop("extraartifactbtn");
        Click(Canvas + "prefab_ui_extraartifactpanel/root/bottom/donatebtn");
        Assert.NotNull(View(FreeSpaceEssence));
        Assert.Equal(1999, Saved("SpaceEssence"));
        Assert.Equal(0, Saved("ExtraArtifactProgress"));
    }

    [Fact]
    public void ExtraPropertiesCostTheBaseTimesTheSquareOfTheNextLevel()
    {
        OpenColony(() =>
        {
            ES3.Save("SpaceEssence", 10000);
            ES3.Save("ExtraArmor", 1);
            ES3.Save("ExtraMagazine", 0.2f);
        });
        OpenShop("extrapropertybtn");
        const string P = Canvas + "prefab_ui_extrapropertypanel/root/bottom/";
        // Armor's base is 600: level 1 makes the next level 2, so 600 x 4 = 2400. Health at level
        // 0 costs 800 x 1. Magazine 0.2 counts as level 2 in steps of 0.1, so 400 x 9 = 3600.
        Assert.Equal("2400", TextAt(P + "armor/buybtn/value"));
        Assert.Equal("800", TextAt(P + "health/buybtn/value"));
        Assert.Equal("3600", TextAt(P + "magazine/buybtn/value"));
        Assert.Equal("当前+20%", TextAt(P + "magazine/text/current"));

        Click(P + "armor/buybtn");
        // 10000 - 2400 = 7600; armor 2 now prices level 3 at 600 x 9 = 5400.
        Assert.Equal(7600, Saved("SpaceEssence"));
        Assert.Equal(2, Saved("ExtraArmor"));
        Assert.Equal("5400", TextAt(P + "armor/buybtn/value"));
        Assert.Equal("当前+2", TextAt(P + "armor/text/current"));

        Click(P + "health/buybtn");
        // 7600 - 800 = 6800; health 1 prices level 2 at 800 x 4 = 3200.
        Assert.Equal(6800, Saved("SpaceEssence"));
        Assert.Equal(1, Saved("ExtraHealth"));
        Assert.Equal("3200", TextAt(P + "health/buybtn/value"));

        Click(P + "magazine/buybtn");
        // 6800 - 3600 = 3200; magazine 0.3 prices the next level at 400 x 16 = 6400. The float is
        // compared to 5 decimal places.
        Assert.Equal(3200, Saved("SpaceEssence"));
        Assert.Equal(0.3f, ES3.Load<float>("ExtraMagazine"), 5);
        Assert.Equal("当前+30%", TextAt(P + "magazine/text/current"));
        Assert.Equal("6400", TextAt(P + "magazine/buybtn/value"));
        Assert.Equal("3200", TextAt(Hub + "root/topright/coin/coinvalue"));
        CloseShop("prefab_ui_extrapropertypanel");
    }

    [Fact]
    public void ExtraPropertyShortOfEssenceOffersFreeEssence()
    {
        // 599 is one short of armor's first-level price, 600 x 1.
        OpenColony(() => ES3.Save("SpaceEssence", 599));
        OpenShop("extrapropertybtn");
        Click(Canvas + "prefab_ui_extrapropertypanel/root/bottom/armor/buybtn");
        Assert.NotNull(View(FreeSpaceEssence));
        Assert.Equal(599, Saved("SpaceEssence"));
        Assert.Equal(0, Saved("ExtraArmor"));
    }

    [Fact]
    public void SkillUpgradeRaisesTheLevelForSoulEssenceOrAnAd()
    {
        OpenColony(() => ES3.Save("SoulEssence", 20));
        OpenShop("skillupgradebtn");
        const string P = Canvas + "prefab_ui_skillupgradepanel/root/bottom/";
        var grid = Program.FindPath(P + "skills/grid").transform;
        // The grid holds six skill cells per quality tab, and the info panel starts on the first
        // tab's first skill.
        Assert.Equal(6, grid.childCount);
        Assert.Equal("火焰弹", TextAt(P + "info/name"));

        // The second tab holds the quality-2 skills; pick its second cell, skill 8.
        Click(P + "quality/quality2");
        Assert.Equal(6, grid.childCount);
        // The cell is reached by index, and its base button's click handler is called through the
        // interface instead of the path-based Click helper.
        var cell = grid.GetChild(1);
        ((IPointerClickHandler)cell.Find("base").GetComponent<Button>()).OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.True(cell.Find("select").gameObject.activeSelf);
        Assert.False(grid.GetChild(0).Find("select").gameObject.activeSelf);
        Assert.Equal("暴击强化", TextAt(P + "info/name"));
        // Skill 8 sits at index 7 of SkillLv; its upgrade costs 8 soul essence at level 1 and 16
        // at level 2.
        Assert.Equal("8", TextAt(P + "upgradebtn/value"));

        Click(P + "upgradebtn");
        // 20 - 8 = 12; the hub's soul text and the cell's level text both follow.
        Assert.Equal(12, Saved("SoulEssence"));
        Assert.Equal(2, ES3.Load<int[]>("SkillLv")[7]);
        Assert.Equal("暴击强化 II", TextAt(P + "info/name"));
        Assert.Equal("2", cell.Find("level").GetComponent<Text>().text);
        Assert.Equal("16", TextAt(P + "upgradebtn/value"));
        Assert.Equal("12", TextAt(Hub + "root/topright/soul/soulvalue"));

        // The ad upgrade is free and takes the skill to the cap of 3.
        Click(P + "adupgradebtn");
        // The ad upgrade leaves soul essence at 12; at level 3, the cap, both buttons show their
        // max child.
        Assert.Equal(12, Saved("SoulEssence"));
        Assert.Equal(3, ES3.Load<int[]>("SkillLv")[7]);
        Assert.Equal("3", cell.Find("level").GetComponent<Text>().text);
        Assert.True(Active(P + "upgradebtn/max"));
        Assert.True(Active(P + "adupgradebtn/max"));
        CloseShop("prefab_ui_skillupgradepanel");
    }

    [Fact]
    public void SkillUpgradeShortOfSoulShowsTheTip()
    {
        OpenColony(() => ES3.Save("SoulEssence", 4));
        OpenShop("skillupgradebtn");
        const string P = Canvas + "prefab_ui_skillupgradepanel/";
        // The first skill costs 5 at level 1, one more than the 4 held.
        Assert.Equal("5", TextAt(P + "root/bottom/upgradebtn/value"));
        var tip = Program.FindPath(P + "tips").GetComponent<Text>();
        // The tip starts fully transparent. A refused upgrade makes it visible after one step,
        // while the balance and the level stay unchanged.
        Assert.Equal(0, tip.color.a);
        Click(P + "root/bottom/upgradebtn");
        EngineLoop.Step();
        Assert.True(tip.color.a > 0);
        Assert.Equal(4, Saved("SoulEssence"));
        Assert.Equal(1, SkillManager.SkillLv[0]);
    }
}
