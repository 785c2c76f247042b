/// <summary>
/// Updater event name strings, reached as EventKey.Updater.DownloadEvent and its sibling constants
/// inside the nested class.
/// </summary>
public static class EventKey
{
  public class Updater
  {
    public const string DownloadEvent = "Updater.onDownloadEvent";
    public const string MultiThreadUnZipProgress = "Updater.OnMultiThreadUnZipProgress";
    public const string UpdateCompleted = "Updater.UpdateCompleted";
  }
}
