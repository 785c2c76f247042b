/*
 * Passes the InitArtifactUpgradeView notification's int array, taken from payload slot 0, to the
 * ArtifactUpgradeView held as ViewComponent. The notification is dropped while that view is
 * missing or inactive.
 */
using System.Collections.Generic;
using MoreMountains.TopDownEngine;

public class ArtifactUpgradeViewAction : BaseViewAction
{
    ArtifactUpgradeView artifactUpgradeView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>()
        {
            UIEvent.InitArtifactUpgradeView
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (artifactUpgradeView == null)
        {
            // The cast runs once and its result is cached. A ViewComponent of another type throws
            // InvalidCastException here.
            artifactUpgradeView = (ArtifactUpgradeView)this.ViewComponent;
        }

        if (artifactUpgradeView == null || !artifactUpgradeView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.InitArtifactUpgradeView:
                artifactUpgradeView.InitArtifactUpgradeView((int[])data.Data[0]);
                break;
        }
    }
}
