// Stand-in for the TopDownEngine event structs (MMDamageTakenEvent, MMCameraEvent, MMTimeScaleEvent):
// each Trigger fills the struct and raises it through MMEventManager.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>Raised by Health whenever it takes damage.</summary>
    public struct MMDamageTakenEvent
    {
        public Character AffectedCharacter;
        public GameObject Instigator;
        public int CurrentHealth;
        public int DamageCaused;
        public float PreviousHealth;

        public MMDamageTakenEvent(Character affectedCharacter, GameObject instigator, int currentHealth, int damageCaused, float previousHealth)
        {
            AffectedCharacter = affectedCharacter;
            Instigator = instigator;
            CurrentHealth = currentHealth;
            DamageCaused = damageCaused;
            PreviousHealth = previousHealth;
        }

        public static void Trigger(Character affectedCharacter, GameObject instigator, int currentHealth, int damageCaused, float previousHealth) =>
            MMEventManager.TriggerEvent(new MMDamageTakenEvent(affectedCharacter, instigator, currentHealth, damageCaused, previousHealth));
    }

    public enum MMCameraEventTypes { SetTargetCharacter, SetConfiner, StartFollowing, StartDying, StopDying, HideCamera, CameraMove }

    /// <summary>Orders for the camera: the target to follow (a transform in this project) and the confiner bounds.</summary>
    public struct MMCameraEvent
    {
        public MMCameraEventTypes EventType;
        public Transform TargetCharacter;
        public Collider Bounds;

        public MMCameraEvent(MMCameraEventTypes eventType, Transform targetCharacter = null, Collider bounds = null)
        {
            EventType = eventType;
            TargetCharacter = targetCharacter;
            Bounds = bounds;
        }

        public static void Trigger(MMCameraEventTypes eventType, Transform targetCharacter = null, Collider bounds = null) =>
            MMEventManager.TriggerEvent(new MMCameraEvent(eventType, targetCharacter, bounds));
    }

    public enum MMTimeScaleMethods { For, Unfreeze }

    /// <summary>Asks the time manager to set the time scale (For) or to unfreeze it.</summary>
    public struct MMTimeScaleEvent
    {
        public MMTimeScaleMethods TimeScaleMethod;
        public float TimeScale;
        public float Duration;
        public bool Lerp;
        public float LerpSpeed;
        public bool Infinite;

        public MMTimeScaleEvent(MMTimeScaleMethods timeScaleMethod, float timeScale, float duration, bool lerp, float lerpSpeed, bool infinite)
        {
            TimeScaleMethod = timeScaleMethod;
            TimeScale = timeScale;
            Duration = duration;
            Lerp = lerp;
            LerpSpeed = lerpSpeed;
            Infinite = infinite;
        }

        public static void Trigger(MMTimeScaleMethods timeScaleMethod, float timeScale, float duration, bool lerp, float lerpSpeed, bool infinite)
        {
            // Enabling the manager before raising the event makes its OnEnable subscribe first, so
            // a disabled manager still hears this event. The library's Trigger, by contrast, only
            // raises the event.
            MMTimeManager.Instance.enabled = true;
            MMEventManager.TriggerEvent(new MMTimeScaleEvent(timeScaleMethod, timeScale, duration, lerp, lerpSpeed, infinite));
        }
    }
}
