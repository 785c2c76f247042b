using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// An event used to signal toggles in pause mode, or quit/restart.
    /// </summary>
    public struct TopDownEngineEvent
    {
        public TopDownEngineEventTypes EventType;
        public EnemyData Data;

        /// <summary>
        /// One static instance is shared by every Trigger. Only EventType is set here, so Data
        /// keeps whatever was last assigned.
        /// </summary>
        static TopDownEngineEvent e;
        public static void Trigger(TopDownEngineEventTypes eventType)
        {
            e.EventType = eventType;
            MMEventManager.TriggerEvent(e);
        }
    }
}
