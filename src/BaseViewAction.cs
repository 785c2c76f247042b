using System.Collections.Generic;

/// <summary>
/// The event side of a view: UIViewActionRegister hands it its view and registers it with UINotify
/// for every event RegisterNotifications names; HandleNotification then receives them.
/// </summary>
public class BaseViewAction
{
    public BaseView ViewComponent { get; set; }

    public virtual List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>();
    }

    public virtual void HandleNotification(NotificationData data)
    {
    }
}
