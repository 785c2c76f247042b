/// <summary>
/// 标签Tag的常量类
/// </summary>
public static class Tags
{
  /// <summary>
  /// Tag strings compared against Unity GameObject tags; each constant equals its own member name.
  /// </summary>
  public const string
    Player = "Player";

  public const string
    Enemy = "Enemy";

  public const string
    Destructible
      = "Destructible";

  public const string
    Puppet = "Puppet";

  public const string
    EnemyBullet
      = "EnemyBullet";

}
