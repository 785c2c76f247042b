/// <summary>
/// Game states; Idle is 0 and the default, then NormalBattle 1 and BossBattle 2.
/// </summary>
public enum GameState
{
    GameState_Idle = 0,
    GameState_NormalBattle,
    GameState_BossBattle
}
