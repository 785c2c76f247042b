namespace MoreMountains.Tools
{
    /// <summary>
    /// Asks every listener to save, e.g. "Save" when the player quits a run.
    /// </summary>
    public struct MMSaveGameEvent
    {
        public string EventName;

        static MMSaveGameEvent e;
        public static void Trigger(string newName)
        {
            e.EventName = newName;
            MMEventManager.TriggerEvent(e);
        }
    }
}
