/*
 * Routes UpdateCoin notifications to the skin view. The view is resolved from ViewComponent on the
 * first notification and kept for later ones.
 */
using UnityEngine;
using System.Collections.Generic;
using Nova;

public class SkinViewAction : BaseViewAction
{
    SkinView skinView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.UpdateCoin
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (skinView == null)
        {
            skinView = (SkinView)ViewComponent;
        }

        // Events that arrive while the panel is inactive in the hierarchy are dropped, not queued.
        if (skinView == null || !skinView.gameObject.activeInHierarchy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.UpdateCoin:
                skinView.UpdateCoin((int)data.Data[0]);
                break;
        }
    }
}
