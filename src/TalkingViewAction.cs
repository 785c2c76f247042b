/*
 * Hands InitTalking notifications to the talking view, casting ViewComponent once and skipping
 * events while the view is absent or inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using Nova;

public class TalkingViewAction : BaseViewAction
{
    TalkingView talkingView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.InitTalking
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (talkingView == null)
        {
            talkingView = (TalkingView)ViewComponent;
        }

        if (talkingView == null || !talkingView.gameObject.activeInHierarchy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.InitTalking:
                // The payload order is fixed: two items that must be boxed int, followed by a
                // TalkingObjectNpc.
                talkingView.InitTalking((int)data.Data[0], (int)data.Data[1], (TalkingObjectNpc)data.Data[2]);
                break;
        }
    }
}
