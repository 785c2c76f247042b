/*
 * Relays UpdateSelectedWiki notifications to the wiki view's SelectItem. The view is resolved once
 * from ViewComponent, and the event is skipped while the view is null or inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class WikiViewAction : BaseViewAction
{
    WikiView wikiView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>
        {
            UIEvent.UpdateSelectedWiki
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (wikiView == null)
        {
            wikiView = (WikiView)ViewComponent;
        }

        if (wikiView == null || !wikiView.gameObject.activeInHierarchy)
        {
            return;
        }

        UIEvent eventCode = data.Name;
        switch (eventCode)
        {
            case UIEvent.UpdateSelectedWiki:
                // The payload order is item view, wiki type, int, bool, and each item is cast or
                // unboxed strictly to its exact type.
                wikiView.SelectItem((WikiItemView)data.Data[0], (WikiType)data.Data[1], (int)data.Data[2], (bool)data.Data[3]);
                break;
        }
    }
}
