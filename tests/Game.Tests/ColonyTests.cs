/*
 * Checks the colony hub end to end: values saved with ES3 before the hub opens must show in its
 * currency and buff widgets, and its player must be set up. A second test walks every hub and
 * circle-menu button, checking that each opens its panel and that the panel can be closed again.
 * Each panel is closed before the next button is pressed, so every button starts from the same
 * hub.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ColonyTests : GameTest
{
    /// <summary>
    /// Scene path prefix shared by every hub lookup; the button paths below are relative to it.
    /// </summary>
    const string Hub = "UIRoot/CanvasRoot/prefab_ui_colonypanel/";

    /// <summary>
    /// Throws if the path is not found or carries no Text, so a renamed widget fails here rather
    /// than at an assertion.
    /// </summary>
    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;

    [Fact]
    public void HubOpensWithTheSavedCurrenciesAndBuffs()
    {
        // The lambda runs before the hub loads, so the saved values are what the hub reads when it
        // builds its widgets.
        OpenColony(() =>
        {
            ES3.Save("SpaceEssence", 1500);
            ES3.Save(Datas.AdventureLv[2], 3);
        });
        Assert.Equal("1500", TextAt(Hub + "root/topright/coin/coinvalue"));
        // Nothing was saved for buff1, so the test expects it to read 0%, while the key at
        // AdventureLv[2] shows up as buff3's level.
        Assert.Equal("0%", TextAt(Hub + "root/topright/buffgrid/buff1/level"));
        Assert.Equal("3", TextAt(Hub + "root/topright/buffgrid/buff3/level"));
        Assert.True(GameObject.Find(Hub + "root/topleft/characterbtn/character/icon1"));
        Assert.NotNull(ColonyManager.Instance.Player);
        Assert.Equal(Character.CharacterTypes.Player, ColonyManager.Instance.Player.CharacterType);
    }

    [Fact]
    public void HubButtonsAndTheCircleMenuOpenTheirScreens()
    {
        // Only entries 3, 8 and 10 of the sixteen NpcUnlock flags are set for this run.
        OpenColony(() => ES3.Save("NpcUnlock", new bool[16] { false, false, false, true, false, false, false, false, true, false, true, false, false, false, false, false }));
        // The offline panel is confirmed first, and 30 frames pass before the hub buttons are
        // clicked.
        Click("UIRoot/CanvasRoot/prefab_ui_offlinepanel/btns/confirmbtn");
        EngineLoop.Step(30);
        var screens = new[]
        {
            ("root/topleft/characterbtn", "prefab_ui_characterpanel"),
            ("root/topright/freecoinbtn", "prefab_ui_freespaceessencepanel"),
            ("root/topright/onlinerewardbtn", "prefab_ui_onlinepanel"),
            ("circle/root/btns/temporaryweaponbtn", "prefab_ui_temporaryweaponpanel"),
            ("circle/root/btns/temporaryweaponupgradebtn", "prefab_ui_temporaryweaponupgradepanel"),
            ("circle/root/btns/extrapropertybtn", "prefab_ui_extrapropertypanel"),
            ("circle/root/btns/temporaryartifactbtn", "prefab_ui_temporaryartifactpanel"),
            ("circle/root/btns/temporaryartifactupgradebtn", "prefab_ui_temporaryartifactupgradepanel"),
            ("circle/root/btns/extraartifactbtn", "prefab_ui_extraartifactpanel"),
            ("circle/root/btns/wikibtn", "prefab_ui_wikipanel"),
            ("circle/root/btns/skinbtn", "prefab_ui_skinpanel"),
            ("circle/root/btns/skillupgradebtn", "prefab_ui_skillupgradepanel"),
        };
        foreach (var (button, screen) in screens)
        {
            // Circle-menu buttons are only reached after clicking the circle button, which is done
            // again on every pass.
            if (button.StartsWith("circle")) Click(Hub + "root/bottomright/circle");
            Click(Hub + button);
            EngineLoop.Step(2);
            Assert.NotNull(View(screen));
            // Closes the panel through its BaseView directly rather than through a button inside
            // it.
            GameObject.Find("UIRoot/CanvasRoot/" + screen).GetComponent<BaseView>().Destroy();
            // StepUntil gives up after 100 frames and returns false, so a panel that stays open
            // fails with its own name.
            Assert.True(EngineLoop.StepUntil(() => View(screen) == null, 100), screen + " did not close");
            Singleton<UINotify>.Get().SendNotification(UIEvent.ShowView);
        }
    }
}
