/*
 * Forwards key-count updates to the lucky wheel view. It subscribes to UpdateKey, casts
 * ViewComponent to the view on the first notification and keeps it, and drops events while the
 * view is missing or inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using Nova;

public class LuckyWheelViewAction : BaseViewAction
{
    LuckyWheelView luckyWheelView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.UpdateKey
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (luckyWheelView == null)
        {
            luckyWheelView = (LuckyWheelView)ViewComponent;
        }

        if (luckyWheelView == null || !luckyWheelView.gameObject.activeInHierarchy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.UpdateKey:
                // The first payload item must be a boxed int exactly, because unboxing to int
                // fails for any other numeric type.
                luckyWheelView.UpdateKey((int)data.Data[0]);
                break;
        }
    }
}
