/// <summary>
/// Difficulty levels; Easy is 0 and the default value, so Hard follows as 1.
/// </summary>
public enum GameDifficulty
{
    GameDifficulty_Easy = 0,
    GameDifficulty_Hard
}
