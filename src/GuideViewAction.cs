/*
 * Connects the tutorial screen to the shared notifications. It registers a subset of the events
 * that the colony and in-run HUD actions also use and forwards them to the GuideView held as
 * ViewComponent. The events are ignored while that view is missing or inactive.
 */
using System.Collections.Generic;
using MoreMountains.TopDownEngine;

public class GuideViewAction : BaseViewAction
{
    GuideView guideView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>()
        {
            UIEvent.OnGuideTriggerEnter,
            UIEvent.DashStart,
            UIEvent.UpdateDashMask,
            UIEvent.UpdatePickUpButton,
            UIEvent.UpdateFirstWeaponAmmo,
            UIEvent.ShowView,
            UIEvent.HideView,
            UIEvent.CloseView,
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (guideView == null)
        {
            guideView = (GuideView)this.ViewComponent;
        }

        if (guideView == null || !guideView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideTriggerEnter:
                guideView.OnGuideTriggerEnter();
                break;
            case UIEvent.DashStart:
                guideView.DashStart();
                break;
            case UIEvent.UpdateDashMask:
                guideView.UpdateDashMask((float)data.Data[0]);
                break;
            case UIEvent.UpdatePickUpButton:
                guideView.UpdatePickUpButton((bool)data.Data[0]);
                break;
            // Only first-weapon ammo is registered. Its two int slots go to UpdateAmmo, a
            // differently named method from the one GameView receives for the same event.
            case UIEvent.UpdateFirstWeaponAmmo:
                guideView.UpdateAmmo((int)data.Data[0], (int)data.Data[1]);
                break;
            case UIEvent.ShowView:
                guideView.ShowView();
                break;
            case UIEvent.HideView:
                guideView.HideView();
                break;
            case UIEvent.CloseView:
                guideView.Destroy();
                break;
        }
    }
}
