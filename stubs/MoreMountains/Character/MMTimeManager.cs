// Stand-in for the engine asset's time manager, which the asset's scenes hold: it applies
// MMTimeScaleEvents to Time.timeScale (For sets the scale, Unfreeze goes back to normal time).
// MMTimeScaleEvent.Trigger makes sure one exists.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class MMTimeManager : MMSingleton<MMTimeManager>, MMEventListener<MMTimeScaleEvent>
    {
        public float NormalTimeScale = 1f;

        public void OnMMEvent(MMTimeScaleEvent timeScaleEvent)
        {
            Time.timeScale = timeScaleEvent.TimeScaleMethod == MMTimeScaleMethods.For ? timeScaleEvent.TimeScale : NormalTimeScale;
        }

        protected virtual void OnEnable()
        {
            this.MMEventStartListening<MMTimeScaleEvent>();
        }

        protected virtual void OnDisable()
        {
            this.MMEventStopListening<MMTimeScaleEvent>();
        }
    }
}
