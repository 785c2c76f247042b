/// <summary>
///     要加载的场景
/// </summary>
public static class Scenes
{
  /// <summary>
  ///     logo界面
  /// </summary>
  public const string
    Logo = "scene_logo";

  /// <summary>
  ///     loading界面
  /// </summary>
  public const string
    Loading = "scene_loading";

  /// <summary>
  /// CG剧情界面
  /// </summary>
  public const string
    CG = "scene_cg";

  /// <summary>
  ///     Guide
  /// </summary>
  public const string
    Guide = "scene_guide";

  /// <summary>
  /// These values are compared as text, so renaming a scene asset means changing its constant too.
  /// </summary>
  public const string
    Colony = "scene_colony";

  public const string
    Game = "scene_game";
}
