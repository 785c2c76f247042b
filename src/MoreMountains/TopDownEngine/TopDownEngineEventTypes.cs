namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// What a TopDownEngineEvent signals: pause toggles, quit and restart, and the run's milestones.
    /// </summary>
    public enum TopDownEngineEventTypes
    {
        LevelStart,
        PlayerDeath,
        RespawnStarted,
        Pause,
        UnPause,
        Quit,
        Restart
    }
}
