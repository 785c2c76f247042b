/*
 * Passes coin updates to the respawn view. The cast ViewComponent is cached on first use, and
 * events are ignored while the view is missing, inactive or flagged by its isDestroy field.
 */
using UnityEngine;
using System.Collections.Generic;

public class RespawnViewAction : BaseViewAction
{
    RespawnView respawnView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.UpdateCoin
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (respawnView == null)
        {
            respawnView = (RespawnView)ViewComponent;
        }

        if (respawnView == null || !respawnView.gameObject.activeInHierarchy || respawnView.isDestroy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.UpdateCoin:
                // The first payload item must be a boxed int; any other boxed type throws when it
                // is unboxed here.
                respawnView.UpdateCoin((int)data.Data[0]);
                break;
        }
    }
}
