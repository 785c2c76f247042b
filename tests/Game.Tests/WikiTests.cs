using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WikiTests : GameTest
{
    const string Hub = "UIRoot/CanvasRoot/prefab_ui_colonypanel/";
    const string Wiki = "UIRoot/CanvasRoot/prefab_ui_wikipanel/main/";
    static readonly string[] Tabs = { "weapon", "artifact", "skill", "enemy", "loot" };

    /// <summary>A node of the open Wiki screen, active or not, e.g. At("info/card/name").</summary>
    static Transform At(string path) => View("prefab_ui_wikipanel").transform.Find("main/" + path);
    static Transform Grid(int tab) => At("list/" + Tabs[tab] + "/viewport/grid");
    static Transform Item(int tab, int index) => Grid(tab).GetChild(index);
    static string TextAt(string path) => At(path).GetComponent<Text>().text;
    static bool Active(string path) => At(path).gameObject.activeSelf;

    /// <summary>The colony with the Offline screen closed, then the Wiki opened from the circle menu. The
    /// unlock lists are static and read once per process, so they are read again from the save here, as a
    /// fresh start of the program reads them.</summary>
    void OpenWiki(System.Action save = null)
    {
        OpenColony(() =>
        {
            save?.Invoke();
            WeaponManager.weaponWikiList = new List<int>(ES3.Load<int[]>("WeaponWikiList"));
            ArtifactObserver.artifactWikiList = new List<int>(ES3.Load<int[]>("ArtifactWikiList"));
            SkillManager.skillWikiList = new List<int>(ES3.Load<int[]>("SkillWikiList"));
            EnemyManager.enemyWikiList = new List<int>(ES3.Load<int[]>("EnemyWikiList"));
            LootManager.lootWikiList = new List<int>(ES3.Load<int[]>("LootWikiList"));
        });
        Click("UIRoot/CanvasRoot/prefab_ui_offlinepanel/btns/confirmbtn");
        EngineLoop.Step(15);
        Click(Hub + "root/bottomright/circle");
        EngineLoop.Step(15);
        Click(Hub + "circle/root/btns/wikibtn");
        EngineLoop.Step(15);
        Assert.NotNull(View("prefab_ui_wikipanel"));
    }

    [Fact]
    public void EachTabListsItsEntriesAndSelectingOneShowsItsCard()
    {
        OpenWiki();
        int[] counts = { WeaponManager.WeaponDataList.Count, ArtifactObserver.ArtifactsList.Count, SkillManager.SkillDataList.Count,
            EnemyManager.EnemyDataList.Count, LootManager.LootDataList.Count };
        for (int tab = 0; tab < 5; tab++)
        {
            Click(Wiki + "btns/" + Tabs[tab] + "btn");
            Assert.Equal(Enumerable.Range(0, 5).Select(i => i == tab), Tabs.Select(t => Active("list/" + t)));
            Assert.Equal(counts[tab], Grid(tab).childCount);
            Assert.All(Enumerable.Range(0, counts[tab]), i => Assert.NotNull(Item(tab, i).GetComponent<WikiItemView>()));
        }
        // Artifacts not yet unlocked in the game are hidden.
        Assert.Equal(ArtifactObserver.ArtifactsList.Select(a => a.UnlockedStatus),
            Enumerable.Range(0, counts[1]).Select(i => Item(1, i).gameObject.activeSelf));

        Click(Wiki + "btns/weaponbtn");
        Click(Wiki + "list/weapon/viewport/grid/prefab_ui_wiki/bg");
        EngineLoop.Step(2);
        var weapon = WeaponManager.WeaponDataList[0];
        Assert.True(Item(0, 0).Find("select").gameObject.activeSelf);
        Assert.True(Active("info/card"));
        Assert.False(Active("info/mark"));
        Assert.Equal(weapon.ItemName, TextAt("info/card/name"));
        Assert.Equal(weapon.Description, TextAt("info/card/info"));
        Assert.Equal(weapon.Icon, At("info/card/icon").GetComponent<Image>().sprite);
        Assert.Equal(weapon.Quality, At("info/card/stars").Cast<Transform>().Count(s => s.gameObject.activeSelf));

        // Back plays the closing tween, then gives the player's input back.
        Click(Wiki + "backbtn");
        Assert.True(EngineLoop.StepUntil(() => View("prefab_ui_wikipanel") == null, 100));
        Assert.False(InputManager.InputBlock);
    }

    [Fact]
    public void LockedEntriesShowLockedAndSavedOnesUnlocked()
    {
        OpenWiki(() => ES3.Save("SkillWikiList", new[] { 3 }));
        // The first-run save unlocks weapons 1 and 31; the test save unlocks skill 3 (ids are 1-based).
        foreach (var (tab, index, unlocked) in new[] { (0, 0, true), (0, 1, false), (2, 2, true), (2, 0, false) })
        {
            Assert.Equal(!unlocked, Item(tab, index).Find("mark").gameObject.activeSelf);
            Assert.Equal(unlocked ? UIConstants.Color_UI_Wiki_Unlock : UIConstants.Color_UI_Wiki_Lock,
                Item(tab, index).Find("icon").GetComponent<Image>().color);
        }

        // A locked entry shows the mark instead of its card.
        Item(0, 1).Find("bg").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Step(2);
        Assert.True(Item(0, 1).Find("select").gameObject.activeSelf);
        Assert.True(Active("info/mark"));
        Assert.False(Active("info/card"));
    }

    /// <summary>UI framework: a view's action registered through UIViewActionRegister receives a
    /// UINotify.SendNotification made with loose values, with its data in order.</summary>
    [Fact]
    public void ViewActionReceivesLooseNotificationDataInOrder()
    {
        OpenWiki();
        // Skill 3 is locked in the first-run save; the sent flag, not the cell, decides what shows.
        var item = Item(2, 2).GetComponent<WikiItemView>();
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateSelectedWiki, item, WikiType.WikiType_Skill, 2, true);
        Assert.True(item.transform.Find("select").gameObject.activeSelf);
        Assert.True(Active("info/card"));
        Assert.Equal(SkillManager.SkillDataList[2].ItemName, TextAt("info/card/name"));
        Assert.Equal(SkillManager.SkillDataList[2].Description, TextAt("info/card/info"));
    }

    [Fact]
    public void HoldingAnIconOpensItsCardAndReleasingClosesIt()
    {
        BootToLogo();
        // An open screen holds the icons and the card, as Pause, Victory and Defeat do.
        var screen = View("prefab_ui_logopanel").GetComponent<RectTransform>();
        var ui = Singleton<UIManager>.Get();
        var artifact = ui.CreateView<IconView>(UI_Type_Enum.E_Icon);
        artifact.transform.SetParent(screen, false);
        artifact.UpdateIcon(ArtifactObserver.ArtifactsList[0].data, screen);
        var loot = ui.CreateView<IconView>(UI_Type_Enum.E_Icon);
        loot.transform.SetParent(screen, false);
        loot.UpdateIcon(LootManager.LootDataList[1], 3, screen);
        Assert.Equal("x3", loot.transform.Find("count").GetComponent<Text>().text);

        var pointer = new PointerEventData(EventSystem.current);
        var button = artifact.transform.Find("bg").GetComponent<NovaButton>();
        // A press shorter than 0.25 s opens nothing.
        button.OnPointerDown(pointer);
        EngineLoop.Step(5);
        button.OnPointerUp(pointer);
        EngineLoop.Step(20);
        Assert.Null(screen.Find("prefab_ui_card"));

        foreach (var (icon, name) in new[] { (artifact, ArtifactObserver.ArtifactsList[0].data.ItemName), (loot, LootManager.LootDataList[1].ItemName) })
        {
            button = icon.transform.Find("bg").GetComponent<NovaButton>();
            button.OnPointerDown(pointer);
            EngineLoop.Step(15);
            var card = screen.Find("prefab_ui_card");
            Assert.True(card.gameObject.activeInHierarchy);
            Assert.Equal(name, card.Find("name").GetComponent<Text>().text);

            button.OnPointerUp(pointer);
            EngineLoop.Step(2);
            Assert.Null(screen.Find("prefab_ui_card"));
            Assert.False(card.gameObject.activeInHierarchy);
        }
    }
}
