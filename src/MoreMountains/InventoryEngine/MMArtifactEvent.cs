using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

namespace MoreMountains.InventoryEngine
{
    public enum MMArtifactEventType
    {
        Use,
        Stop
    }

    /// <summary>
    /// An artifact gained (Use) or lost (Stop); ArtifactManager adds it to or removes it from its
    /// Content.
    /// </summary>
    public struct MMArtifactEvent
    {
        public MMArtifactEventType ArtifactEventType;
        public ArtifactData EventItem;

        static MMArtifactEvent e;
        public static void Trigger(MMArtifactEventType eventType, ArtifactData eventItem)
        {
            e.ArtifactEventType = eventType;
            e.EventItem = eventItem;
            MMEventManager.TriggerEvent(e);
        }
    }
}
