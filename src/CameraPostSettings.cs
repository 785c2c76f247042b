/// <summary>
/// The post-processing profile last applied per game mode; -1 means none yet, so the next run
/// applies its profile afresh.
/// </summary>
public static class CameraPostSettings
{
    public static int LastEasyModeProfileIndex = -1;
    public static int LastHardModeProfileIndex = -1;
}
