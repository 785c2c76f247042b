/*
 * Subscribes the temporary artifact upgrade panel to UpdateCoin and forwards the new coin value.
 * The view is resolved from ViewComponent only once, and the method returns early while the view
 * is null or inactive in the hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;

public class TemporaryArtifactUpgradeViewAction : BaseViewAction
{
    TemporaryArtifactUpgradeView temporaryArtifactUpgradeView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.UpdateCoin
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (temporaryArtifactUpgradeView == null)
        {
            // The explicit cast throws if ViewComponent holds a different type. A null
            // ViewComponent leaves the field null, and the event is then skipped.
            temporaryArtifactUpgradeView = (TemporaryArtifactUpgradeView)ViewComponent;
        }

        if (temporaryArtifactUpgradeView == null || !temporaryArtifactUpgradeView.gameObject.activeInHierarchy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.UpdateCoin:
                temporaryArtifactUpgradeView.UpdateCoin((int)data.Data[0]);
                break;
        }
    }
}
