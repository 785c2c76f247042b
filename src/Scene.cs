/// <summary>
/// Scene names compared as text with LoadingManager.curSceneName; see Scenes for the full list.
/// </summary>
public enum Scene
{
    scene_game,
    scene_guide
}
