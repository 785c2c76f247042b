/*
 * Forwards UpdateCoin notifications to the temporary artifact panel. The view reference is taken
 * once from ViewComponent, and events are dropped while the panel is inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class TemporaryArtifactViewAction : BaseViewAction
{
    TemporaryArtifactView temporaryArtifactView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.UpdateCoin
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (temporaryArtifactView == null)
        {
            temporaryArtifactView = (TemporaryArtifactView)ViewComponent;
        }

        // activeInHierarchy is also false when any parent is inactive, so hiding a parent silences
        // these updates too.
        if (temporaryArtifactView == null || !temporaryArtifactView.gameObject.activeInHierarchy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.UpdateCoin:
                temporaryArtifactView.UpdateCoin((int)data.Data[0]);
                break;
        }
    }
}
