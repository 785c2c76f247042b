using System;

/// <summary>
/// One UINotify message: the event name, its values in the order they were sent, and the optional
/// sender or callback.
/// </summary>
public class NotificationData
{
    public UIEvent Name { get; private set; }
    public object[] Data { get; private set; }
    public object Sender { get; private set; }
    public Action<object> CallBack { get; private set; }

    public NotificationData(UIEvent name, object[] data)
    {
        Name = name;
        Data = data;
    }

    public NotificationData(UIEvent name, object[] data, object sender) : this(name, data)
    {
        Sender = sender;
    }

    public NotificationData(UIEvent name, object[] data, Action<object> callBack) : this(name, data)
    {
        CallBack = callBack;
    }
}
