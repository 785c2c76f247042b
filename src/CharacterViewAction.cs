/*
 * Routes UpdateCharacterInfo, which carries a CharacterData in payload slot 0, and
 * UpdateCharacterUI, which carries no payload, to the CharacterView held as ViewComponent. Both
 * are ignored while that view is missing or inactive.
 */
using System.Collections.Generic;
using MoreMountains.TopDownEngine;

public class CharacterViewAction : BaseViewAction
{
    CharacterView characterView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>()
        {
            UIEvent.UpdateCharacterInfo,
            UIEvent.UpdateCharacterUI
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (characterView == null)
        {
            characterView = (CharacterView)this.ViewComponent;
        }

        // The null test also covers a ViewComponent that was never set, because casting null gives
        // null rather than throwing.
        if (characterView == null || !characterView.gameObject.activeInHierarchy)
        {
            return;
        }

        switch (data.Name)
        {
            case UIEvent.UpdateCharacterInfo:
                characterView.UpdateCharacterInfo((CharacterData)data.Data[0]);
                break;
            case UIEvent.UpdateCharacterUI:
                characterView.UpdateCharacterUI();
                break;
        }
    }
}
