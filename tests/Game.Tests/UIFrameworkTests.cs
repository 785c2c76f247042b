/*
 * Checks the view lifecycle in the UI manager: a view is built from its prefab under the canvas
 * root, parked under the pool when closed, and handed back as the same object on the next request.
 */
using UnityEngine;
using Xunit;

public class UIFrameworkTests : GameTest
{
    [Fact]
    public void CreateViewOpensFromThePrefabPoolsOnCloseAndReopensThePooledOne()
    {
        BootToLogo();
        var ui = Singleton<UIManager>.Get();
        var first = ui.CreateView<SubView>(UI_Type_Enum.E_SubView);
        Assert.Equal(ui.CanvasRoot, first.transform.parent);
        Assert.Equal("prefab_ui_subpanel", first.name);
        // The new view is the canvas root's last child, so it draws above the views opened before
        // it.
        Assert.Equal(ui.CanvasRoot.childCount - 1, first.transform.GetSiblingIndex());

        first.Destroy();
        // Closing is not immediate, so frames are stepped until the view goes inactive.
        Assert.True(EngineLoop.StepUntil(() => !first.gameObject.activeSelf, 100));
        Assert.Equal("CanvasPool", first.transform.parent.name);

        var second = ui.CreateView<SubView>(UI_Type_Enum.E_SubView);
        Assert.Same(first, second);
        Assert.Equal(ui.CanvasRoot, second.transform.parent);
        Assert.True(second.gameObject.activeInHierarchy);
        Assert.False(second.isDestroy);
        Assert.Null(ui.CreateView<SubView>(UI_Type_Enum.E_Null));
    }
}
