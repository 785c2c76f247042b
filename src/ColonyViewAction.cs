/*
 * Forwards the colony screen's notifications to the ColonyView held as ViewComponent, unboxing
 * each payload into the typed argument that the view method takes. The view is cast from
 * ViewComponent on the first notification and then cached. Every notification is dropped while
 * that view is absent or inactive in the hierarchy. Several view actions register the same events,
 * such as UpdateCoin, DashStart or UpdatePickUpButton, and only those whose views are active act
 * on them.
 */
using System.Collections.Generic;
using MoreMountains.TopDownEngine;

public class ColonyViewAction : BaseViewAction
{
    ColonyView colonyView;

    /// <summary>
    /// Each event listed here has exactly one case in HandleNotification, so keep the list and the
    /// switch in step when adding or removing an event.
    /// </summary>
    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>()
        {
            UIEvent.OnGuideTriggerEnter,
            UIEvent.UpdateCoin,
            UIEvent.UpdateSoul,
            UIEvent.DashStart,
            UIEvent.UpdateDashMask,
            UIEvent.UpdatePickUpButton,
            UIEvent.UpdateCharacterIcon,
            UIEvent.ShowView,
            UIEvent.HideView,
            UIEvent.CloseView,
            UIEvent.UpdateAdBuff,
            UIEvent.UpdateAdventureBuff,
            UIEvent.BuildingMaterialNotEnough,
            UIEvent.BuildingStart,
            UIEvent.BuildingComplete
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (colonyView == null)
        {
            colonyView = (ColonyView)this.ViewComponent;
        }

        if (colonyView == null || !colonyView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.OnGuideTriggerEnter:
                colonyView.OnGuideTriggerEnter();
                break;
            // Payload slot 0 must hold a boxed int. The unboxing cast throws for any other numeric
            // type, such as a boxed long or float.
            case UIEvent.UpdateCoin:
                colonyView.UpdateCoin((int)data.Data[0]);
                break;
            case UIEvent.UpdateSoul:
                colonyView.UpdateSoul((int)data.Data[0]);
                break;
            case UIEvent.DashStart:
                colonyView.DashStart();
                break;
            case UIEvent.UpdateDashMask:
                colonyView.UpdateDashMask((float)data.Data[0]);
                break;
            case UIEvent.UpdatePickUpButton:
                colonyView.UpdatePickUpButton((bool)data.Data[0]);
                break;
            case UIEvent.UpdateCharacterIcon:
                colonyView.UpdateCharacterIcon((int)data.Data[0]);
                break;
            case UIEvent.ShowView:
                colonyView.ShowView();
                break;
            case UIEvent.HideView:
                colonyView.HideView();
                break;
            // CloseView destroys the view through Destroy, while HideView only calls HideView on
            // it.
            case UIEvent.CloseView:
                colonyView.Destroy();
                break;
            case UIEvent.UpdateAdBuff:
                colonyView.UpdateAdBuff();
                break;
            case UIEvent.UpdateAdventureBuff:
                colonyView.UpdateAdventureBuff();
                break;
            case UIEvent.BuildingMaterialNotEnough:
                colonyView.BuildingMaterialNotEnough();
                break;
            case UIEvent.BuildingStart:
                colonyView.BuildingStart();
                break;
            case UIEvent.BuildingComplete:
                colonyView.BuildingComplete();
                break;
        }
    }
}
