using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ColonyTests : GameTest
{
    const string Hub = "UIRoot/CanvasRoot/prefab_ui_colonypanel/";

    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;

    [Fact]
    public void HubOpensWithTheSavedCurrenciesAndBuffs()
    {
        OpenColony(() =>
        {
            ES3.Save("SpaceEssence", 1500);
            ES3.Save(Datas.AdventureLv[2], 3);
        });
        Assert.Equal("1500", TextAt(Hub + "root/topright/coin/coinvalue"));
        Assert.Equal("0%", TextAt(Hub + "root/topright/buffgrid/buff1/level"));
        Assert.Equal("3", TextAt(Hub + "root/topright/buffgrid/buff3/level"));
        Assert.True(GameObject.Find(Hub + "root/topleft/characterbtn/character/icon1"));
        Assert.NotNull(ColonyManager.Instance.Player);
        Assert.Equal(Character.CharacterTypes.Player, ColonyManager.Instance.Player.CharacterType);
    }
}
