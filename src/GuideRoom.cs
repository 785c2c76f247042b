/*
 * Runs one guide room. On the ActiveZone game event it locks its doors and fades its mask, and
 * after two EnemyDeath events it unlocks them and notifies the UI. Start must run before
 * ActiveZone, because ActiveZone uses the mask that Start creates.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class GuideRoom : MonoBehaviour, MMEventListener<MMGameEvent>
{
    public KeyOperatedGuideZone[] Doors;
    public GameObject RoomMask;
    private bool isDisable;
    /// <summary>
    /// The room expects exactly two kills. Further EnemyDeath events are ignored once this reaches
    /// 0.
    /// </summary>
    private int enemyCount = 2;
    private FxRoomMask fxRoomMask;


    private void Start()
    {
        var mask = Instantiate(RoomMask);
        mask.transform.SetParent(transform, false);
        fxRoomMask = mask.GetComponent<FxRoomMask>();
        // Sizes the mask for a 26 by 22 room.
        fxRoomMask.InitMask(26, 22);
    }


    protected void KillEnemy()
    {
        if (enemyCount > 0)
        {
            enemyCount--;
            // Only the kill that brings the count to 0 unlocks the doors, so the notification is
            // sent once.
            if (enemyCount == 0)
            {
                for (int i = 0; i < Doors.Length; i++)
                {
                    Doors[i].UnlockDoor();
                }

                Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideTriggerEnter);
            }
        }
    }


    protected void ActiveZone()
    {
        // Guards against repeated ActiveZone events relocking the doors.
        if (!isDisable)
        {
            isDisable = true;

            for (int i = 0; i < Doors.Length; i++)
            {
                Doors[i].LockDoor();
            }

            // Fades the mask with direction (-1, 0).
            StartCoroutine(fxRoomMask.MaskFadeOut(new Vector2(-1, 0)));
        }
    }

    public virtual void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            case "EnemyDeath":
                KillEnemy();
                break;
            case "ActiveZone":
                ActiveZone();
                break;
        }
    }

    /// <summary>
    /// Events are received only while the room is enabled.
    /// </summary>
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<MMGameEvent>();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
    }
}
